using UnityEngine.UI;

/// <summary>The mailbox: the mail MailManager fetched.</summary>
public class menu_Mail : GameMenu
{
	public Text txtCount;

	public void Setup()
	{
	}

	public void ButtonClose()
	{
		CloseMenu();
	}
}
