/*
 * Shows an animated PVP result panel sized to the camera view. PlaySequence fills the names and
 * trophy counts with blank change fields and plays the victory or defeat spawn sequence. On a win
 * it also starts the token fill. UpdateValuesEvent later writes the new trophy count and the brawl
 * ranks compared with the values kept in BattleInitData before the battle. ButtonOkay plays the
 * despawn sequence, and SequenceEndEvent loads PostBattleClear.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;

public class RewardSequencePVP2 : MonoBehaviour
{
	public Text m_PlayerNameText;
	public Text m_PlayerGuildNameText;
	public Text m_PlayerTrophyText;
	public Text m_PlayerTrophyChangeText;
	public Text m_PlayerRankText;
	public Text m_PlayerRankChangeText;
	public GameObject m_PlayerRankUpArrow;
	public GameObject m_PlayerRankDownArrow;

	public Text m_OpponentNameText;
	public Text m_OpponentGuildNameText;
	public Text m_OpponentTrophyText;
	public Text m_OpponentRankLabel;
	public Text m_OpponentRankText;
	public Text m_OpponentRankChangeText;
	public GameObject m_OpponentRankUpArrow;
	public GameObject m_OpponentRankDownArrow;

	public UIAnimationSequence m_VictorySpawnSequence;
	public UIAnimationSequence m_VictoryDespawnSequence;
	public UIAnimationSequence m_DefeatSpawnSequence;
	public UIAnimationSequence m_DefeatDespawnSequence;

	public GameObject m_OkayButton;
	public PvpTokenFillMenu m_TokenFillMenu;

	bool m_Victory;
	bool m_OkayPressed;

	/// <summary>
	/// Either can be null when that user is not in the brawl, and UpdateValuesEvent then leaves
	/// their rank fields blank.
	/// </summary>
	BrawlUser m_PlayerBrawlUser;
	BrawlUser m_OpponentBrawlUser;

	/// <summary>
	/// brawl must be non-null because UserByID is called on it directly. On a victory, respObj must
	/// be non-null too. The change and rank texts start empty and the arrows hidden until
	/// UpdateValuesEvent fills them.
	/// </summary>
	public void PlaySequence(ServerObjects.ServerObj_Response respObj, Brawl brawl, bool playerWin)
	{
		gameObject.SetActive(true);
		ScaleToCameraViewport();

		m_PlayerBrawlUser = brawl.UserByID(BlitzHelper.currentUser.ID);
		m_OpponentBrawlUser = brawl.UserByID(BattleInitData.pvpOpponentData.userID);

		m_Victory = playerWin;

		LocUtil.AssignText(m_PlayerNameText, BlitzHelper.currentUser.GetUsername());
		LocUtil.AssignText(m_PlayerGuildNameText, Core.Str.EMPTY);
		// Shows the trophy count from before the battle; UpdateValuesEvent replaces it with the
		// current one.
		LocUtil.AssignText(m_PlayerTrophyText, BattleInitData.playerTrophies.ToString());
		m_PlayerTrophyChangeText.color = m_Victory ? ColorConstants.pvpVictoryGreen : ColorConstants.pvpDefeatRed;
		LocUtil.AssignText(m_PlayerTrophyChangeText, Core.Str.EMPTY);
		LocUtil.AssignText(m_PlayerRankText, Core.Str.EMPTY);
		m_PlayerRankChangeText.color = m_Victory ? ColorConstants.pvpVictoryGreen : ColorConstants.pvpDefeatRed;
		LocUtil.AssignText(m_PlayerRankChangeText, Core.Str.EMPTY);
		m_PlayerRankUpArrow.SetActive(false);
		m_PlayerRankDownArrow.SetActive(false);

		LocUtil.AssignText(m_OpponentNameText, Core.Str.IsEmpty(BattleInitData.pvpOpponentData.username) ? ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser : BattleInitData.pvpOpponentData.username);
		LocUtil.AssignText(m_OpponentGuildNameText, Core.Str.EMPTY);
		LocUtil.AssignText(m_OpponentTrophyText, BattleInitData.pvpOpponentData.numTrophies.ToString());
		LocUtil.AssignText(m_OpponentRankText, Core.Str.EMPTY);
		// Colours are inverted for the opponent, so their change is green when the player lost.
		m_OpponentRankChangeText.color = (!m_Victory) ? ColorConstants.pvpVictoryGreen : ColorConstants.pvpDefeatRed;
		LocUtil.AssignText(m_OpponentRankChangeText, Core.Str.EMPTY);
		m_OpponentRankUpArrow.SetActive(false);
		m_OpponentRankDownArrow.SetActive(false);

		if (m_Victory)
			m_VictorySpawnSequence.Play();
		else
			m_DefeatSpawnSequence.Play();

		// A win fills the daily-win bar; a win that earned a chest fills it to the end.
		m_TokenFillMenu.gameObject.SetActive(false);
		if (m_Victory)
			StartCoroutine(m_TokenFillMenu.DoFill(respObj.itemsAdded != null || respObj.keysAdded != null || respObj.curAdded != null, brawl.tier));

		m_OkayButton.SetActive(true);
	}

	/// <summary>
	/// The first press sets m_OkayPressed and plays the despawn sequence for the result. Any later
	/// press also calls SequenceEndEvent, which loads the next scene straight away.
	/// </summary>
	public void ButtonOkay()
	{
		if (m_OkayPressed)
			SequenceEndEvent();

		m_OkayPressed = true;

		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

		if (m_Victory)
			m_VictoryDespawnSequence.Play();
		else
			m_DefeatDespawnSequence.Play();
	}

	public void SequenceEndEvent()
	{
		SceneManager.LoadScene("PostBattleClear");
	}

	public void UpdateValuesEvent()
	{
		LocUtil.AssignText(m_PlayerTrophyText, BlitzHelper.currentUser.pvpTrophies.ToString());
		// With 250 trophies before and 262 now, this shows "+12"; with 240 now it shows "-10".
		int trophyDiffPlayer = BlitzHelper.currentUser.pvpTrophies - BattleInitData.playerTrophies;
		LocUtil.AssignText(m_PlayerTrophyChangeText, (trophyDiffPlayer >= 0) ? "+" + trophyDiffPlayer.ToString() : trophyDiffPlayer.ToString());

		if (m_PlayerBrawlUser != null)
		{
			LocUtil.AssignText(m_PlayerRankText, m_PlayerBrawlUser.rank.ToString());
			// Shows the raw difference, with its sign, from the rank before the battle: 9 now
			// against 12 before gives "-3". The arrows follow the result, not the sign.
			LocUtil.AssignText(m_PlayerRankChangeText, (m_PlayerBrawlUser.rank - BattleInitData.playerBrawlRank).ToString());
			m_PlayerRankUpArrow.SetActive(m_Victory);
			m_PlayerRankDownArrow.SetActive(!m_Victory);
		}

		if (m_OpponentBrawlUser != null)
		{
			LocUtil.AssignText(m_OpponentRankText, m_OpponentBrawlUser.rank.ToString());
			LocUtil.AssignText(m_OpponentRankChangeText, (m_OpponentBrawlUser.rank - BattleInitData.opponentBrawlRank).ToString());
			// The opponent's arrows are the reverse of the player's: up when the player lost.
			m_OpponentRankUpArrow.SetActive(!m_Victory);
			m_OpponentRankDownArrow.SetActive(m_Victory);
		}
	}

	private void ScaleToCameraViewport()
	{
		RectTransform rect = GetComponent<RectTransform>();
		// Sets the height so the rect matches the screen's aspect ratio. A width of 1080 on a 1920
		// by 1080 screen gives a height of 607.5.
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, rect.sizeDelta.x * Screen.height / Screen.width);
		Vector3 bottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0f, 50f));
		Vector3 bottomRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 50f));
		float worldWidth = Vector3.Distance(bottomLeft, bottomRight);
		// Measures the world width of the screen's bottom edge at depth 50 and scales the rect to
		// that width. With a world width of 54 and a rect width of 1080, the scale is 0.05.
		float newScale = worldWidth / rect.sizeDelta.x;
		rect.localScale = Vector3.one * newScale;
	}
}
