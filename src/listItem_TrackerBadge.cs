using UnityEngine;
using UnityEngine.UI;

using I2.Loc;


/// <summary>
/// Badge shown in the tracker strip; built only through the static factories, which set the type,
/// visibility and sprite from the tracked object.
/// </summary>
public class listItem_TrackerBadge : MonoBehaviour {

	public enum BadgeType {
		NONE,			// Placeholder type that should never be passed on the constructor.
		trackEvent,		// Tracks an ongoing event.
		trackQuest,		// Tracks an abandoned quest.
	}

	BadgeType m_BadgeType;
	[SerializeField] Text m_TxtName;
	[SerializeField] Text m_BarText;
	[SerializeField] SpriteSwapper m_Img;
	[SerializeField] Image m_ProgressBar;
	[SerializeField] GameObject m_ProgressBg;	// Optional for some Badge types.

	/// <summary>
	/// Only the event badge stores its source in data, so Update refreshes bar text only for this
	/// type.
	/// </summary>
	public static listItem_TrackerBadge InstantiateAsChallengeEvent(ChallengeEvent e) {
		listItem_TrackerBadge thisOpt = Instantiate(Resources.Load<listItem_TrackerBadge>("UI/ListItems/listItem_TrackerBadge"));
		thisOpt.m_BadgeType = BadgeType.trackEvent;
		thisOpt.data = e;
		thisOpt.m_Img.SetSprite(e.schedule.hudIcon);
		thisOpt.m_BarText.text = e.schedule.iconText;
		thisOpt.m_BarText.gameObject.SetActive(true);
		thisOpt.m_TxtName.gameObject.SetActive(false);	// Not being used for this type.
		thisOpt.m_ProgressBg.SetActive(false);			// Not being used for this type.
		return thisOpt;
	}

	/// <summary>
	/// The quest name is assigned but its text object is hidden; progress is expected in the 0 to 1
	/// range used by fillAmount.
	/// </summary>
	public static listItem_TrackerBadge InstantiateAsQuestTracker(ActiveQuest aq) {
		listItem_TrackerBadge thisOpt = Instantiate(Resources.Load<listItem_TrackerBadge>("UI/ListItems/listItem_TrackerBadge"));
		thisOpt.m_BadgeType = BadgeType.trackQuest;
		thisOpt.m_TxtName.text = DB.QuestDB.GetDataForActiveQuest(aq).localizedSmallName;
		thisOpt.m_TxtName.gameObject.SetActive(false);	// Not being used for this type.
		thisOpt.m_BarText.gameObject.SetActive(false);	// Not being used for this type.
		thisOpt.m_ProgressBg.SetActive(true);
		thisOpt.m_ProgressBar.fillAmount = aq.progress;
		thisOpt.m_Img.SetSprite(ResourcePaths.PATH_SKILL_ICONS + DB.QuestDB.GetDataForActiveQuest(aq).icon);
		return thisOpt;
	}

	/// <summary>
	/// Called when tapped.
	/// </summary>
	public void ButtonPressed() {
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

		// Any type without a case, including NONE, falls to the error log and opens nothing.
		switch (m_BadgeType) {

			case BadgeType.trackQuest:
				VillageManager.Instance.OpenMenuAsync<menu_DailyGoals>(VillageManager.MenuType.Menu_DailyQuests, (menu_DailyGoals aMenu) => {
					aMenu.Setup(false);       // Setup as challenge types.
				});
				break;

			case BadgeType.trackEvent:
				// Safe cast only because trackEvent badges are built by
				// InstantiateAsChallengeEvent, which stores a ChallengeEvent in data.
				ChallengeEvent e = (ChallengeEvent)data;

				switch (e.schedule.state) {

				case ScheduleState.PrePhase:
					// Do nothing as the tracker badge shouldn't even be available for this.
					break;

				case ScheduleState.MainPhase:
					// Open the menu at the Play phase.
					VillageManager.Instance.OpenMenuAsync<menu_EventChallenge>(VillageManager.MenuType.Menu_EventChallenge, (menu_EventChallenge aMenu) => {
						aMenu.Setup(e);
					});
					break;

				case ScheduleState.PostPhase:
					// Do nothing as the tracker badge shouldn't even be available for this.
					break;

				}
				break;

			default:
				Debug.LogError("Unsupported badge type tapped: "+m_BadgeType);
				break;
		}
	}

	object data;
	/// <summary>
	/// Polls the schedule text each frame and writes the label only when the string changes,
	/// avoiding a Text rebuild every frame.
	/// </summary>
	void Update() {
		// Check if we need to update the ChallengeEvent's badge.
		if (data is ChallengeEvent) {
			ChallengeEvent e = data as ChallengeEvent;
			string currentBarText = e.schedule.iconText;
			if (currentBarText != lastBarText) {
				m_BarText.text = currentBarText;
				lastBarText = currentBarText;
			}
		}
	}

	string lastBarText;

}
