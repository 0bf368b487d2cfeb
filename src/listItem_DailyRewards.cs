using UnityEngine;
using UnityEngine.UI;

/// <summary>A day of the daily rewards: its number, the reward's name, and marks for a claimed day and for today.</summary>
public class listItem_DailyRewards : MonoBehaviour
{
	public Text txtDay;
	public Text txtName;
	public Image m_ImgClaimed;
	public Image m_ImgToday;

	public static listItem_DailyRewards InstantiateAsDay(DB.ItemDB.DailyItemReward reward, bool claimed, bool today)
	{
		listItem_DailyRewards item = Instantiate(Resources.Load<listItem_DailyRewards>(ResourcePaths.LISTITEM_DAILYREWARDS_RESOURCES_PATH));
		Item rewardItem = DB.ItemDB.GetItem(reward.itemID);
		item.txtDay.text = reward.day.ToString();
		item.txtName.text = rewardItem != null ? rewardItem.localizedDisplayName : string.Empty;
		item.m_ImgClaimed.gameObject.SetActive(claimed);
		item.m_ImgToday.gameObject.SetActive(today);
		return item;
	}
}
