using UnityEngine.UI;

/// <summary>The challenge event's menu; opening it marks the event seen for 24 hours.</summary>
public class menu_EventChallenge : GameMenu
{
	public Text txtTitle;
	public Text txtTimeLeft;
	public ChallengeEvent m_Event { get; private set; }

	public void Setup(ChallengeEvent challengeEvent)
	{
		m_Event = challengeEvent;
		if (challengeEvent == null)
			return;
		challengeEvent.MarkSeen();
		if (txtTitle != null)
			txtTitle.text = challengeEvent.id;
	}

	public void ButtonClose()
	{
		CloseMenu();
	}
}
