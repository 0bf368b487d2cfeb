using System.Collections;
using UnityEngine;

public partial class RewardSequencePVP : MonoBehaviour
{
	/// <summary>
	/// Last part of the legacy result screen: the winner's banner, text and trumpets, the loser's
	/// banner greyed; for a reward battle the chest drops and opens on tap before the rewards box
	/// shows. The player leaves with Button_BackToMap.
	/// </summary>
	IEnumerator SequenceOpenResultMenu(bool playerWin)
	{
		m_RewardMenu.SetActive(true);
		m_RewardMenuBG.localScale = Vector3.one;
		ZoopAnimation.StartZoop(m_RewardMenu, true, null);

		m_BannerPlayer.SetActive(true);
		m_BannerOpp.SetActive(true);
		m_ImgWinnerBannerUser.color = playerWin ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
		m_ImgWinnerBannerOpp.color = playerWin ? new Color(0.5f, 0.5f, 0.5f, 1f) : Color.white;
		m_PlayerWinnerText.SetActive(playerWin);
		m_OpponentWinnerText.SetActive(!playerWin);
		m_PlayerTrumpets.SetActive(playerWin);
		m_OpponentTrumpets.SetActive(!playerWin);
		youWinNameGradient.SetActive(playerWin);
		Singleton<AudioManager>.Instance.PlaySoundAndForget(playerWin ? "ui_pvp_win" : "ui_pvp_lose");
		yield return new WaitForSeconds(0.5f);

		bool showRewards = playerWin && m_IsRewardBattle;
		rewardsBox.SetActive(false);
		if (showRewards)
		{
			yield return SequenceDropChest();
			m_ButtonChestOpen.SetActive(true);
			while (!m_ChestClicked)
				yield return null;
			yield return SequenceOpenChest();
			rewardsBox.SetActive(true);
			m_ScrollboxRewards.gameObject.SetActive(m_HeroPieceRewardsItems.Count > 0);
			foreach (RectTransform item in m_HeroPieceRewardsItems)
				m_ScrollboxRewards.AddItem(item);
			rewardsLayout.enabled = true;
		}
		yield return null;
	}
}
