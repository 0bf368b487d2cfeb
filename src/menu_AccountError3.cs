/*
 * Popup that creates a new user through the LoginManager stored by Setup, then hides itself.
 */
using UnityEngine;

public class menu_AccountError3 : MonoBehaviour
{
    private LoginManager m_Parent;

	public void Setup (LoginManager parent)
	{
		m_Parent = parent;

		gameObject.SetActive(true);
	}
	
    public void ButtonOk()
    {
        m_Parent.CreateNewUser();
        gameObject.SetActive(false);
    }

}
