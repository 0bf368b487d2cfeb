/*
 * Shows the league of a brawl. Setup keeps the brawl and looks up its tier's localized name and
 * banner. The countdown text is then rewritten on every frame from the brawl's seconds until end.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// League banner of the arena screen: tier name, banner and the time left in the tournament.
/// </summary>
public class listItem_LeagueHeader : MonoBehaviour
{
	public Text leagueNameText;
	public Text timeLeftText;
	public SpriteSwapper banner;

	private Brawl m_Brawl;

	public void Setup(LeagueHeaderData data)
	{
		// A null data or brawl gives tier 0. That blanks the league name and leaves the banner
		// sprite as it was.
		m_Brawl = data != null ? data.brawl : null;
		int tier = m_Brawl != null ? m_Brawl.tier : 0;
		DB.PvpDB.pvpTier pvpTier = tier > 0 ? DB.PvpDB.GetPVPTier(tier) : null;
		if (leagueNameText != null)
			leagueNameText.text = pvpTier != null ? pvpTier.localizedName : string.Empty;
		if (banner != null && tier > 0)
			banner.SetSprite(DB.PvpDB.GetLeagueAccountBanner(tier));
		UpdateTimeLeft();
	}

	private void Update()
	{
		UpdateTimeLeft();
	}

	private void UpdateTimeLeft()
	{
		if (timeLeftText == null)
			return;
		if (m_Brawl == null || m_Brawl.end == 0)
		{
			timeLeftText.text = string.Empty;
			return;
		}
		int seconds = Mathf.Max(0, (int)m_Brawl.secondsUntilEnd);
		timeLeftText.text = TimeStringConverter.SecToString(seconds, TimeStringConverter.timeFormat.dayHourMinSec_Letters);
	}
}
