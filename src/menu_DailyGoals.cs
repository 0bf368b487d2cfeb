using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>Daily quests (or, with showChallenges false, the achievement-style goals) and their progress.</summary>
public class menu_DailyGoals : GameMenu
{
	public Text txtCount;
	public bool showingDaily { get; private set; }
	public List<ActiveQuest> quests { get; private set; }

	public void Setup(bool showDaily)
	{
		showingDaily = showDaily;
		quests = BlitzHelper.currentUser != null && BlitzHelper.currentUser.activeQuests != null
			? new List<ActiveQuest>(BlitzHelper.currentUser.activeQuests)
			: new List<ActiveQuest>();
		if (txtCount != null)
			txtCount.text = quests.Count.ToString();
		NotificationManager.Get().ClearNotifications(NotificationManager.NotificationType.New, NotificationManager.NotificationCategory.DailyGoal, true);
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
