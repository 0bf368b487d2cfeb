using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily login reward: the days of the current reward cycle (ItemDB_DailyItemRewards of one
/// dailyRewardID), today's marked and its hero, if it gives one, shown in the village's hero window.
/// The claim goes to the server as the dailyReward resetable action; its dailyRewardJson
/// (dailyRewardID, dayClaimed, startTs, GSSummonKeyID) is kept in BlitzPlayerPrefs
/// "RESETPREF_DAILYREWARD", which also tells whether today's reward was taken. After a cycle's last
/// day the next dailyRewardID follows, or the first again.
/// </summary>
public class menu_DailyRewards : GameMenu
{
	public Text txtDay;
	public Button m_ButtonClaim;
	public Transform m_ListParent;
	public bool claimed { get; private set; }
	public int dailyRewardID { get; private set; }
	public int day { get; private set; }

	/// <summary>True while the next reward is not yet due (GetSecsTillNextDailyReward > 0).</summary>
	public static bool SeenToday()
	{
		return ResetTimerManager.GetSecsTillNextDailyReward() > 0;
	}

	public void Setup()
	{
		claimed = false;
		dailyRewardID = 1;
		day = 1;
		if (BlitzPlayerPrefs.HasKey(ResetTimerManager.dailyRewardPrefKey))
		{
			ResetTimerManager.DailyRewardJsonObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<ResetTimerManager.DailyRewardJsonObject>(BlitzPlayerPrefs.GetString(ResetTimerManager.dailyRewardPrefKey));
			if (data != null)
			{
				dailyRewardID = data.dailyRewardID;
				day = data.dayClaimed + 1;
			}
		}
		if (!DB.ItemDB.GetDailyRewards(dailyRewardID).Any(r => r.day == day))
		{
			dailyRewardID = DB.ItemDB.GetDailyRewards(dailyRewardID + 1).Count > 0 ? dailyRewardID + 1 : 1;
			day = 1;
		}

		foreach (Transform row in m_ListParent)
			Destroy(row.gameObject);
		GSCharacter hero = null;
		foreach (DB.ItemDB.DailyItemReward reward in DB.ItemDB.GetDailyRewards(dailyRewardID))
		{
			listItem_DailyRewards.InstantiateAsDay(reward, reward.day < day, reward.day == day).transform.SetParent(m_ListParent, false);
			Item item = DB.ItemDB.GetItem(reward.itemID);
			// A hero item names its hero's class in its first attribute's val1.
			if (reward.day == day && item != null && item.category == (int)ItemCategory.HeroAcquisition)
				hero = GSCharacter.ByClassID(DB.ItemDB.GetItemAttributes(item.ID).First().val1);
		}
		VillageManager.Instance.m_DailyRewardsHeroWindow.LoadHero(hero);

		if (txtDay != null)
			txtDay.text = day.ToString();
		if (m_ButtonClaim != null)
			m_ButtonClaim.interactable = true;
	}

	public void ButtonClaim()
	{
		if (claimed)
			return;
		claimed = true;
		if (m_ButtonClaim != null)
			m_ButtonClaim.interactable = false;
		ServerManager.Instance.SendMSG_doResetableAction(ResetTimerManager.ResetType.dailyReward, (ServerObjects.ServerObj_Response resp) =>
		{
			if (resp != null && !string.IsNullOrEmpty(resp.dailyRewardJson))
				BlitzPlayerPrefs.SetString(ResetTimerManager.dailyRewardPrefKey, resp.dailyRewardJson);
			else
			{
				claimed = false;
				if (m_ButtonClaim != null)
					m_ButtonClaim.interactable = true;
				return;
			}
			CloseMenu();
		});
	}

	public override void OnMenuClose()
	{
		VillageManager.Instance.m_DailyRewardsHeroWindow.LoadHero(null);
	}

	public void ButtonClose()
	{
		CloseMenu();
	}
}
