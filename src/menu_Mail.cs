using UnityEngine;
using UnityEngine.UI;

/// <summary>The mailbox: a row (a copy of the row template) for each mail MailManager keeps.</summary>
public class menu_Mail : GameMenu
{
	public Text txtCount;
	public Transform m_ListParent;
	public Text txtMailTemplate;

	public void Setup()
	{
		txtMailTemplate.gameObject.SetActive(false);
		foreach (Transform row in m_ListParent)
			Destroy(row.gameObject);
		foreach (ServerObjects.Mail mail in MailManager.mail)
		{
			Text row = Instantiate(txtMailTemplate, m_ListParent);
			row.text = mail.title + ": " + mail.message;
			row.gameObject.SetActive(true);
		}
		txtCount.text = MailManager.mail.Length.ToString();
	}

	public void ButtonClose()
	{
		CloseMenu();
	}
}
