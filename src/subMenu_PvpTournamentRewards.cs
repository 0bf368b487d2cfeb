/*
 * On every enable, asks the brawl manager for the brawl and lists the rewards for its tier. It
 * falls back to tier 1 when there is no brawl or no tier. Fill clears the list, then adds a label
 * row for each rank band. Each label is followed by one icon per item that the band's reward items
 * expand to.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup listing the tournament rewards of the player's league by rank band.
/// </summary>
public class subMenu_PvpTournamentRewards : MonoBehaviour
{
	public Text leagueNameText;
	public RectTransform rewardsParent;
	public GameObject rankBandPrefab;

	private void OnEnable()
	{
		Singleton<BrawlManager>.Instance.GetBrawl(brawl =>
		{
			// Filling is skipped when the popup was destroyed or closed before the brawl arrived.
			if (this != null && gameObject.activeInHierarchy)
				Fill(brawl != null && brawl.tier > 0 ? brawl.tier : 1);
		});
	}

	private void Fill(int tier)
	{
		DB.PvpDB.pvpTier pvpTier = DB.PvpDB.GetPVPTier(tier);
		if (leagueNameText != null && pvpTier != null)
			leagueNameText.text = pvpTier.localizedName;
		if (rewardsParent == null)
			return;
		foreach (Transform child in rewardsParent)
			Destroy(child.gameObject);
		List<DB.PvpDB.pvpTournyReward> bands = DB.PvpDB.GetTournamentRewards(tier);
		if (bands == null)
			return;
		foreach (DB.PvpDB.pvpTournyReward band in bands)
		{
			if (rankBandPrefab != null)
			{
				GameObject row = Instantiate(rankBandPrefab, rewardsParent, false);
				Text label = row.GetComponentInChildren<Text>();
				if (label != null)
					label.text = band.rankMin == band.rankMax ? band.rankMin.ToString() : band.rankMin + "-" + band.rankMax;
				row.SetActive(true);
			}
			foreach (DB.PvpDB.pvpTournyRewardItem reward in band.rewards)
			{
				foreach (Item item in DB.CraftingDB.FlattenItem(reward.itemID))
				{
					listItem_PvpMainHorizontalReward icon = listItem_PvpMainHorizontalReward.InstantiateAsItem(item, reward.quantity);
					icon.transform.SetParent(rewardsParent, false);
				}
			}
		}
	}

	public void ButtonClose()
	{
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.BACK);
		gameObject.SetActive(false);
	}
}
