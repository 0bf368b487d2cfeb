using UnityEngine;

/// <summary>
/// A badge on a list item: shows m_Badge while NotificationManager holds any notification of
/// m_Category for the associated id.
/// </summary>
public class NotificationHandler : MonoBehaviour
{
	public NotificationManager.NotificationCategory m_Category = NotificationManager.NotificationCategory.Hero;
	public GameObject m_Badge;
	public int m_AssociatedID = -1;

	/// <summary>Ties the object's handler (added when missing) to an id and refreshes the badge.</summary>
	public static void SetAssociatedID(GameObject go, int id)
	{
		if (go == null)
			return;
		NotificationHandler handler = go.GetComponent<NotificationHandler>();
		if (handler == null)
			handler = go.AddComponent<NotificationHandler>();
		handler.m_AssociatedID = id;
		handler.Refresh();
	}

	void OnEnable()
	{
		NotificationManager.OnNotificationsChanged += Refresh;
		Refresh();
	}

	void OnDisable()
	{
		NotificationManager.OnNotificationsChanged -= Refresh;
	}

	public bool IsShowing()
	{
		return m_AssociatedID >= 0 && NotificationManager.Get().HasAnyFor(m_AssociatedID, m_Category);
	}

	public void Refresh()
	{
		if (m_Badge != null)
			m_Badge.SetActive(IsShowing());
	}
}
