/*
 * InstantiateAsQuest clones the row prefab and fills it from an active quest. An achievement takes
 * its name and description from the achievement data and a daily goal takes them from the daily
 * data, but both take their target count from the daily data. The claim button shows only for
 * finished daily goals and passes the quest to the menu.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>A row of the goals menu: a daily goal or an achievement, its progress and, once a daily goal is finished, its claim button.</summary>
public class listItem_DailyQuest : MonoBehaviour
{
	public Text txtName;
	public Text txtDescription;
	public Text txtProgress;
	public Image m_ProgressBar;
	public Button buttClaim;

	ActiveQuest m_Quest;
	menu_DailyGoals m_Menu;

	public static listItem_DailyQuest InstantiateAsQuest(ActiveQuest quest, menu_DailyGoals menu)
	{
		listItem_DailyQuest item = Instantiate(Resources.Load<listItem_DailyQuest>(ResourcePaths.LISTITEM_DAILYQUEST_RESOURCES_PATH));
		item.m_Quest = quest;
		item.m_Menu = menu;
		DB.QuestDB.QuestDaily data = DB.QuestDB.GetDataForActiveQuest(quest);
		if (quest.IsAchievementQuest())
		{
			GSAchievement achievement = GSStaticData<GSAchievement>.ByID(quest.achievementID);
			item.txtName.text = LocUtil.Localize(achievement.name);
			item.txtDescription.text = LocUtil.Localize(achievement.description);
		}
		else
		{
			item.txtName.text = data.localizedName;
			item.txtDescription.text = data.localizedDescription;
		}
		// progress is a fraction of the target, so num 5 with progress 0.6 reads "3/5".
		item.txtProgress.text = Mathf.RoundToInt(data.num * quest.progress) + "/" + data.num;
		item.m_ProgressBar.fillAmount = quest.progress;
		item.buttClaim.gameObject.SetActive(quest.IsComplete() && !quest.IsAchievementQuest());
		item.buttClaim.onClick.AddListener(item.ButtonClaim);
		return item;
	}

	public void ButtonClaim()
	{
		m_Menu.Claim(m_Quest);
	}
}
