using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenge event's menu: its title, time left and battles (a row each, a copy of the row
/// template), each fought as a map mission is, through the hero picker; opening it marks the event
/// seen for 24 hours.
/// </summary>
public class menu_EventChallenge : GameMenu
{
	public Text txtTitle;
	public Text txtTimeLeft;
	public Transform m_ListParent;
	public listItem_ChallengeEventBattle m_BattleTemplate;
	public subMenu_HeroPicker m_HeroPicker;
	public ChallengeEvent m_Event { get; private set; }

	public void Setup(ChallengeEvent challengeEvent)
	{
		m_Event = challengeEvent;
		if (challengeEvent == null)
			return;
		challengeEvent.MarkSeen();
		LocUtil.LocalizeAndAssignText(txtTitle, challengeEvent.title);
		LocUtil.AssignText(txtTimeLeft, TimeStringConverter.SecToString((int)challengeEvent.schedule.timeRemaining.TotalSeconds, TimeStringConverter.timeFormat.dayHourMinSec_Letters));
		m_BattleTemplate.gameObject.SetActive(false);
		foreach (Transform row in m_ListParent)
			Destroy(row.gameObject);
		foreach (GSChallengeEventBattle battle in challengeEvent.battles.OrderBy(b => b.battleIndex))
			Instantiate(m_BattleTemplate, m_ListParent).Setup(battle, m_HeroPicker);
	}

	public void ButtonClose()
	{
		CloseMenu();
	}
}
