/*
 * Runs the post-battle PVP result screen. Setup fills the player and opponent labels from the
 * current user, the opponent data, the stored trophy count and rank, and the brawl, then starts
 * the DoSequence coroutine. On a win, DoSequence drops a reward box at the enemy's position and
 * waits until Button_OpenBox sets m_BoxClicked. It then opens the box, dims the background, slides
 * in the token fill menu and waits for its fill before the result menu opens. On a loss it goes
 * straight to the result menu, and Button_BackToMap leaves by loading the PostBattleClear scene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;

public partial class RewardSequencePVP : MonoBehaviour
{
    [SerializeField] private Text txtUsername = null;
    [SerializeField] private Text txtEnemyName = null;
    [SerializeField] private Text txtRankTotal = null;
    [SerializeField] private Text txtRankChange = null;
    [SerializeField] private Text txtTrophyTotal = null;
    [SerializeField] private Text txtEnemyTrophyTotal = null;
    [SerializeField] private Text txtTrophyChange = null;
    [SerializeField] private Text txtLevel = null;
    [SerializeField] private Text txtEnemyLevel = null;
    [SerializeField] private Text txtEnemyRank = null;
    [SerializeField] private Text txtEnemyRankChange = null;

    [SerializeField] private ScrollBox m_ScrollboxRewards;
	[SerializeField] private GameObject m_RewardMenu;
	[SerializeField] private GameObject m_BoxPrefab;
	[SerializeField] private GameObject m_ChestPrefab;
	[SerializeField] private GameObject m_ButtonChestOpen;
	[SerializeField] private GameObject m_ButtonBoxOpen;
	[SerializeField] private GameObject m_RankUp;
	[SerializeField] private GameObject m_RankDown;
    [SerializeField] private GameObject m_RankChangeBox;
    [SerializeField] private GameObject m_OppRankUp;
    [SerializeField] private GameObject m_OppRankDown;
    [SerializeField] private GameObject m_OppRankBox;
    [SerializeField] private Image m_ImgWinnerBannerUser;
    [SerializeField] private Image m_ImgWinnerBannerOpp;
    [SerializeField] private Image m_ImgBlackBG;
	[SerializeField] private PvpTokenFillMenu m_TokenFillMenu;

	[SerializeField] private GameObject m_BannerPlayer;
	[SerializeField] private GameObject m_BannerOpp;

    [SerializeField] private RectTransform m_RewardMenuBG;
    [SerializeField] private GameObject rewardsBox;

    [SerializeField] private GameObject youWinGradient;
    [SerializeField] private GameObject enemyWinGradient;
    [SerializeField] private GameObject youWinNameGradient;

    [SerializeField] private HorizontalLayoutGroup rewardsLayout;

    /// <summary>
    /// The box or chest spawned by the drop sequences; the open sequences read its child animators,
    /// so a drop must run before the matching open.
    /// </summary>
    private GameObject m_RewardChestInstance;
    /// <summary>
    /// Stays false until two seconds after the chest drop, so Button_OpenChest ignores taps while
    /// the chest is still arriving.
    /// </summary>
    private bool m_ChestReadyToClick = false;
    private bool m_IsRewardBattle;
    private BattleManager mManager;
    /// <summary>
    /// Stays false until two seconds after the box drop, so Button_OpenBox ignores taps until then.
    /// </summary>
    private bool m_BoxReadyToClick = false;
    private List<RectTransform> m_HeroPieceRewardsItems = new List<RectTransform>();
	[SerializeField] private GameObject m_PlayerWinnerText;
	[SerializeField] private GameObject m_OpponentWinnerText;
	[SerializeField] private GameObject m_PlayerTrumpets;
	[SerializeField] private GameObject m_OpponentTrumpets;
    public menu_BattleOptions m_BattleUI;


    /// <summary>
    /// Resets every banner, winner text and trumpet to hidden, shows this object, fills the labels
    /// and hides the battle UI before the coroutine starts. respObj and brawl may be null.
    /// </summary>
    public void Setup(ServerObjects.ServerObj_Response respObj, Brawl brawl, bool playerWin)
    {
		m_TokenFillMenu.gameObject.SetActive(false);
		if (respObj != null)
        {
            // Any non-null list of added items, keys or currency marks the battle as rewarded, and
            // that flag is passed on to the token fill. Nothing shown here sets it back to false.
            if (respObj.itemsAdded != null || respObj.keysAdded != null || respObj.curAdded != null)
                m_IsRewardBattle = true;
        }

		m_HeroPieceRewardsItems.Clear();

		m_BannerPlayer.SetActive(false);
		m_BannerOpp.SetActive(false);
		m_PlayerWinnerText.SetActive(false);
		m_OpponentWinnerText.SetActive(false);
		m_PlayerTrumpets.SetActive(false);
		m_OpponentTrumpets.SetActive(false);

		gameObject.SetActive(true);
        m_RewardMenu.SetActive(false);
        // Starts the dimming layer fully transparent so SequenceBGFade can tween its alpha up from
        // zero.
        m_ImgBlackBG.color = new Color(0f, 0f, 0f, 0f);

        mManager = FindObjectOfType<BattleManager>();
        m_ImgWinnerBannerUser.color = new Color(1f, 1f, 1f, 1f);
        // Full white for the player's banner and half grey for the opponent's, whatever the
        // result.
        m_ImgWinnerBannerOpp.color = new Color(0.5f, 0.5f, 0.5f, 1f);

        txtUsername.text = BlitzHelper.currentUser.GetUsername();
        // An opponent with an empty username is shown with the localized unknown-user text.
        txtEnemyName.text = (BattleInitData.pvpOpponentData.username == string.Empty) ? ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser : BattleInitData.pvpOpponentData.username.ToString();
        txtEnemyTrophyTotal.text = BattleInitData.pvpOpponentData.numTrophies.ToString();
        int trophiesBefore = PlayerPrefs.GetInt("lastTrophyCount", 0);
        // The stored count defaults to 0 when missing. With 100 stored and 112 now, the change
        // shows "+12" in green; with 95 now it shows "-5" in red. A change of zero counts as a
        // gain and shows "+0".
        int trophyChange = BlitzHelper.currentUser.pvpTrophies - trophiesBefore;
        // The total label shows the count from before the battle, not the current one.
        txtTrophyTotal.text = trophiesBefore.ToString();
        txtTrophyChange.text = (trophyChange >= 0) ? "+" + trophyChange.ToString() : trophyChange.ToString();
        txtTrophyChange.color = (trophyChange >= 0) ? ColorConstants.pvpTextGreen : ColorConstants.pvpTextRed;

        if (BattleUIManager.Instance().tapoutsideDetector != null)
            BattleUIManager.Instance().tapoutsideDetector.SetActive(false);

        // A brawl that does not hold the current user shows no rank, as no brawl does.
        BrawlUser user = brawl != null ? brawl.UserByID(BlitzHelper.currentUser.ID) : null;
        if (user != null)
        {
            // The stored rank defaults to 0 when absent, so the first brawl result compares
            // against 0.
            int lastHighscoreRank = PlayerPrefs.GetInt("lastTournyRank", 0);
            int currentHighscoreRank = user.rank;

            //display our enemy's rank in the brawl (if he is in one, if not, then remove the ui for it)
            BrawlUser opponentUser = brawl.UserByID(BattleInitData.pvpOpponentData.userID);
            int enemyRank = 0;
            if (opponentUser != null)
            {
                // The enemy's rank panel is the parent of the label, and it is hidden when the
                // opponent is not in this brawl.
                txtEnemyRank.transform.parent.gameObject.SetActive(true);
                enemyRank = opponentUser.rank;
                txtEnemyRank.text = enemyRank.ToString();
            }
            else
            {
                txtEnemyRank.transform.parent.gameObject.SetActive(false);
            }

            // A lower number means a better rank, so a negative difference shows the up arrow.
            // Last 12 and now 9 gives -3, the up arrow and the text "3". Equal ranks show neither
            // arrow and "0".
            int rankDiff = currentHighscoreRank - lastHighscoreRank;
            m_RankUp.SetActive(rankDiff < 0);
            m_RankDown.SetActive(rankDiff > 0);
            txtRankTotal.text = currentHighscoreRank.ToString();
            txtRankChange.text = Mathf.Abs(rankDiff).ToString();

        }
        else
        {
            m_RankChangeBox.SetActive(false);
            // With no brawl, the change label shows the lower-cased no-brawl text instead of a
            // number.
            LocUtil.AssignText(txtRankChange, ScriptLocalization.TXT_SCRIPTS_Pvp_NoBrawl.ToLower());
        }

        youWinGradient.SetActive(playerWin);
        enemyWinGradient.SetActive(!playerWin);

        m_BattleUI.gameObject.SetActive(false);

        bool skipFillUp = false;
        // Falls back to tier 1 when there is no brawl, so the token fill always gets a tier.
        StartCoroutine(DoSequence(skipFillUp, playerWin, (brawl != null) ? brawl.tier : 1));
    }

    /// <summary>
    /// Every step is yielded in turn, so each one finishes before the next starts. A loss skips the
    /// whole reward part.
    /// </summary>
    IEnumerator DoSequence(bool skipFillUp, bool playerWin, int tier)
    {
        if (playerWin)
        {
            if (!skipFillUp)
            {
                yield return SequenceDropBox();

                // Polls once per frame; only Button_OpenBox sets this flag, so the sequence stops
                // here until the box is tapped.
                while (!m_BoxClicked)
                    yield return null;

                yield return SequenceOpenBox();

                yield return SequenceBGFade(new Color(0, 0, 0, 0.5f));

                yield return SequenceOpenTokenFillMenu();

                // The result menu does not open until the token fill coroutine completes.
                yield return m_TokenFillMenu.DoFill(m_IsRewardBattle, tier);
            }
			// Hides the open button on the win path even if the fill steps were skipped.
			m_ButtonBoxOpen.gameObject.SetActive(false);
        }

		yield return SequenceOpenResultMenu(playerWin);
        yield return null;
    }

    bool m_BoxClicked = false;
	bool m_ChestClicked = false;

	/// <summary>
	/// Ignored until the drop delay ends and while the button is hidden, so only the first valid
	/// tap counts and the flag is set once.
	/// </summary>
	public void Button_OpenBox()
    {
        if (!m_BoxReadyToClick)
            return;

        if (m_ButtonBoxOpen.activeInHierarchy)
        {
            m_BoxClicked = true;
            m_ButtonBoxOpen.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same gate as Button_OpenBox, but for the chest, using its own ready flag and button.
    /// </summary>
    public void Button_OpenChest()
	{
		if (!m_ChestReadyToClick)
			return;

		if (m_ButtonChestOpen.activeInHierarchy) 
		{
			m_ChestClicked = true;
			m_ButtonChestOpen.gameObject.SetActive (false);

		}
	}

    public void Button_BackToMap()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		// Plays the click sound, then replaces the current scene.
		SceneManager.LoadScene("PostBattleClear");
    }

	IEnumerator SequenceBGFade(Color toColor)
	{
		// The tween and the wait both last 0.4 seconds, so the coroutine resumes once the fade is
		// done.
		m_ImgBlackBG.DOColor(toColor, 0.4f);
		yield return new WaitForSeconds(0.4f);
		yield return null;
	}

    IEnumerator SequenceDropBox()
    {
        m_RewardChestInstance = Instantiate(m_BoxPrefab);
        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_battlechest_appear");
        // Placed at the current enemy's position and rotated so that it faces the main camera.
        m_RewardChestInstance.transform.position = mManager.map.GetCurrentEnemyControllerOrientation().GetPosition();
        m_RewardChestInstance.transform.rotation = Quaternion.LookRotation(-Camera.main.transform.forward, Vector3.up);
        // Taps are ignored for these two seconds while the drop plays.
        yield return new WaitForSeconds(2f);
        m_BoxReadyToClick = true;
        yield return null;
    }

    IEnumerator SequenceDropChest()
    {
		m_RewardChestInstance = Instantiate (m_ChestPrefab);
        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_battlechest_appear");
        m_RewardChestInstance.transform.position = mManager.map.GetCurrentEnemyControllerOrientation().GetPosition();
        m_RewardChestInstance.transform.rotation = Quaternion.LookRotation(-Camera.main.transform.forward, Vector3.up);
        yield return new WaitForSeconds(2f);
        m_ChestReadyToClick = true;
        yield return null;
    }

    IEnumerator SequenceOpenBox()
    {
        // Sets the "death" bool on every animator under the spawned object, which drives the open
        // animation. The null check skips empty entries.
        Animator[] animators = m_RewardChestInstance.GetComponentsInChildren<Animator>();
        foreach (Animator animator in animators)
        {
            if (animator != null)
                animator.SetBool("death", true);
        }

        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_rewardbox_open");

        // A fixed one-second wait gives the open animation and sound time to play before the
        // background fades.
        yield return new WaitForSeconds(1f);
        yield return null;
    }

    IEnumerator SequenceOpenChest()
    {
		Animator[] animators = m_RewardChestInstance.GetComponentsInChildren<Animator>();
		foreach (Animator animator in animators)
		{
            if (animator != null)
				animator.SetBool("death", true);
		}

        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_battlechest_open");

        // Needs a PVPChestAnimController on the chest prefab's root; the longer 1.4-second wait
        // covers the chest effect.
        m_RewardChestInstance.GetComponent<PVPChestAnimController>().PlayChestOpenEffect();
        yield return new WaitForSeconds(1.4f);
        yield return null;
    }

    IEnumerator SequenceOpenTokenFillMenu()
    {
		m_TokenFillMenu.gameObject.SetActive(true);
		// Places the menu 1010 units to the left, then slides it to the centre over 0.4 seconds.
		// The coroutine returns after one frame, without waiting for the slide.
		m_TokenFillMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1010f, 0f);
		m_TokenFillMenu.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.4f);
		yield return null;
    }
}
