using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The goals menu: the visible daily goals (or, with showDaily false, the achievements still open),
/// a row each with its progress; a finished daily goal is claimed from its row. Opening it marks the
/// goals seen, and fetches the day's goals first when none is left or one has expired.
/// </summary>
public class menu_DailyGoals : GameMenu
{
	public Text txtCount;
	public Transform m_ListParent;
	public bool showingDaily { get; private set; }
	public List<ActiveQuest> quests { get; private set; }

	public void Setup(bool showDaily)
	{
		showingDaily = showDaily;
		ActiveQuest[] daily = BlitzHelper.currentUser.activeQuests;
		if (showDaily && (daily.Length == 0 || daily.Any(q => DBTimeHelper.SecondsUntilTimestamp(q.expireTs) <= 0)))
			QuestManager.Instance.RefreshQuestList(() => { if (this != null) Fill(); });
		else
			Fill();
	}

	void Fill()
	{
		quests = showingDaily
			? BlitzHelper.currentUser.activeQuests.Where(q => q.IsVisible()).ToList()
			: Singleton<AchievementManager>.Instance.GetActiveAchievementsAsQuests();
		foreach (Transform row in m_ListParent)
			Destroy(row.gameObject);
		foreach (ActiveQuest quest in quests)
			listItem_DailyQuest.InstantiateAsQuest(quest, this).transform.SetParent(m_ListParent, false);
		txtCount.text = quests.Count.ToString();
		QuestManager.Instance.MarkQuestsSeen();
		NotificationManager.Get().ClearNotifications(NotificationManager.NotificationType.New, NotificationManager.NotificationCategory.DailyGoal, true);
	}

	/// <summary>A finished goal's reward came with its last progress; claiming takes it off the list.</summary>
	public void Claim(ActiveQuest quest)
	{
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		QuestManager.Instance.RemoveQuest(quest);
		Fill();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (quests == null)
			Setup(true);
	}

	public void ButtonClose()
	{
		CloseMenu();
	}
}
