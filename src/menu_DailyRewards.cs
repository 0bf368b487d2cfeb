using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily login reward. The claim goes to the server as the dailyReward resetable action; its
/// dailyRewardJson (dailyRewardID, dayClaimed, startTs, GSSummonKeyID) is kept in BlitzPlayerPrefs
/// "RESETPREF_DAILYREWARD", which also tells whether today's reward was taken.
/// </summary>
public class menu_DailyRewards : GameMenu
{
	public Text txtDay;
	public Button m_ButtonClaim;
	public bool claimed { get; private set; }

	/// <summary>True while the next reward is not yet due (GetSecsTillNextDailyReward > 0).</summary>
	public static bool SeenToday()
	{
		return ResetTimerManager.GetSecsTillNextDailyReward() > 0;
	}

	public void Setup()
	{
		claimed = false;
		int day = 1;
		if (BlitzPlayerPrefs.HasKey(ResetTimerManager.dailyRewardPrefKey))
		{
			ResetTimerManager.DailyRewardJsonObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<ResetTimerManager.DailyRewardJsonObject>(BlitzPlayerPrefs.GetString(ResetTimerManager.dailyRewardPrefKey));
			if (data != null)
				day = data.dayClaimed + 1;
		}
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

	public void ButtonClose()
	{
		CloseMenu();
	}
}
