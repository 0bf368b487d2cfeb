using UnityEngine.UI;

/// <summary>The challenge event's menu: its title and time left; opening it marks the event seen for 24 hours.</summary>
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
		LocUtil.LocalizeAndAssignText(txtTitle, challengeEvent.title);
		LocUtil.AssignText(txtTimeLeft, TimeStringConverter.SecToString((int)challengeEvent.schedule.timeRemaining.TotalSeconds, TimeStringConverter.timeFormat.dayHourMinSec_Letters));
	}

	public void ButtonClose()
	{
		CloseMenu();
	}
}
