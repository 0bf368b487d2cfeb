/*
 * Shows the result card for one summoned hero and relies on a SummonPortalBehaviour being assigned
 * to m_SummonPortal before Setup runs. Setup fills the name, rarity, affinity icon, story and
 * skill boxes, then chooses either the duplicate layout, which shows hero-piece progress toward
 * the next rank, or the new-hero layout, which plays a delayed Spine banner. The card starts
 * unclosable; Show makes it closable and plays the zoop, and Update keeps both close buttons in
 * step with that flag every frame. After Setup, PerformHeroPieceIncrease counts pieces up one at a
 * time. CloseMenu can show a rating prompt once per session after a hero of rarity above 3 was
 * summoned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using PaperPlaneTools;
using UnityEngine;
using UnityEngine.UI;
using ServerObjects;
using DB;
using Spine.Unity;
using Spine;

public class subMenu_SummonResult : GameMenu
{
    [SerializeField]
    private Text m_TxtDescFront;

    [SerializeField]
    private Text m_TxtName;

    [SerializeField]
    private Text m_TxtBottom;

    [SerializeField]
    private Text m_Rarity2;

    [SerializeField]
    private Text txtHeroPieces;

    [SerializeField]
    private SpriteSwapper m_PropertyImage;

    [SerializeField]
    private GameObject m_DuplicateResultSection;

    [SerializeField]
    private GameObject m_SkillSection;

    [SerializeField]
    private GameObject m_HeroInfoBasicSection;

    [SerializeField]
    private GameObject m_NewBanner;

    [SerializeField]
    private Image m_RankBar;

    [SerializeField]
    private Image m_RarityBanner;

    [SerializeField]
    private GameObject m_MainBg;

    [SerializeField]
    private SummonerSkillBox[] m_SkillBoxes;

    [SerializeField]
    private Button m_BackgroupCloseButon;

    [SerializeField]
    private Button m_CloseButton;

    [SerializeField]
    private ZoopAnimation m_Zoop;

    [NonSerialized]
    public SummonPortalBehaviour m_SummonPortal;

    /// <summary>
    /// Set by Setup for any rarity above 3 and cleared only when CloseMenu actually shows the rate
    /// prompt, so it can stay set across several summons.
    /// </summary>
    private bool summonedEpicOrBetter = false;

    /// <summary>
    /// Highest-rarity character above rarity 3 seen by this instance; it is not reset in this
    /// class, so it spans every Setup call and supplies the rate prompt title.
    /// </summary>
    private Character lastSummonedCharacter;

    private bool m_isClosable;

    private bool m_activated;

    private string rateTitle = string.Empty;

    /// <summary>
    /// True when Setup received duplicate == false; Button_OpenSkills uses it to choose which
    /// layout to return to.
    /// </summary>
    private bool m_newHero = false;

    /// <summary>
    /// Makes sure the new-hero banner coroutine starts only once per Setup, even though
    /// SetMenuState runs several times.
    /// </summary>
    private bool m_doHeroAnim = false;

    private float m_Duration;

    /// <summary>
    /// Stays -1 until a duplicate summon finds a rank-up requirement the user already holds pieces
    /// for.
    /// </summary>
    private int m_NewPieceCount = -1;

    /// <summary>
    /// Piece count before this summon; PerformHeroPieceIncrease raises it step by step toward the
    /// owned total.
    /// </summary>
    private int m_OldPieceCount;

    private CraftingDB.cRequirement m_RankupCraftReq;

    private enum MenuState
    {
        hideAll,
        heroInfo,
        heroSkills,
        heroDuplicate,
    }

    private SkeletonAnimation newHeroAnimation;
    private SkeletonAnimation newHeroTextAnimation;

    public GameObject m_NewHeroTextObject;

    public GameObject m_NewHeroTextAnimationParent;

    /// <summary>
    /// Waits 3 seconds, then shows the banner and its text and plays both Spine animations once;
    /// the banner runs at half speed.
    /// </summary>
    private IEnumerator NewHeroTextAnimation()
    {
        yield return new WaitForSeconds(3);
        m_NewBanner.SetActive(true);
        m_NewHeroTextObject.SetActive(true);
        newHeroTextAnimation.state.SetAnimation(0, "animation", false).timeScale = 1;
        newHeroAnimation.state.SetAnimation(0, "animation", false).timeScale = 0.5f;
        yield return null;
    }

    /// <summary>
    /// Hides all three sections first, so every state starts blank and hideAll shows nothing; the
    /// banner coroutine starts on the first call after Setup resets m_doHeroAnim.
    /// </summary>
    private void SetMenuState(MenuState ms)
    {
        m_DuplicateResultSection.SetActive(false);
        m_HeroInfoBasicSection.SetActive(false);
        m_SkillSection.SetActive(false);

        if (m_newHero && !m_doHeroAnim)
        {
            m_NewBanner.SetActive(false);
            m_NewHeroTextObject.SetActive(false);
            StartCoroutine(NewHeroTextAnimation());
            m_doHeroAnim = true;
        }
        else if (!m_newHero)
        {
            m_doHeroAnim = false;
        }

        switch (ms)
        {
            case MenuState.heroInfo:
                m_HeroInfoBasicSection.SetActive(true);
                break;
            case MenuState.heroDuplicate:
                m_HeroInfoBasicSection.SetActive(true);
                m_DuplicateResultSection.SetActive(true);
                break;
            case MenuState.heroSkills:
                // The skill section zooms in instead of being switched on directly, and the basic
                // info section stays hidden.
                ZoopAnimation.StartZoop(m_SkillSection.gameObject, true, null);
                break;
            default:
                break;
        }
    }

    public void Setup(Character c, bool duplicate, int heroPieceQuantity)
    {
        this.m_NewBanner.SetActive(false);
        this.m_NewHeroTextObject.SetActive(false);
        m_doHeroAnim = false;
        newHeroAnimation = m_NewBanner.GetComponent<SkeletonAnimation>();
        newHeroTextAnimation = m_NewHeroTextAnimationParent.GetComponent<SkeletonAnimation>();
        this.m_RankBar.fillAmount = 0f;
        this.SetMenuClosable(false);
        base.gameObject.SetActive(true);
        this.m_newHero = !duplicate;
        // Because m_newHero was set just above and m_doHeroAnim is false, this call also starts
        // the banner coroutine for a new hero.
        this.SetMenuState(MenuState.hideAll);
        this.m_MainBg.SetActive(false);
        this.m_activated = true;

        // Only rarities above 3 feed the rate prompt, and the title follows the best of them: a
        // rarity 5 summon followed by a rarity 4 summon keeps the rarity 5 name.
        if (c.rarity > 3)
        {
            if (lastSummonedCharacter == null)
            {
                lastSummonedCharacter = c;
            }
            else if (lastSummonedCharacter != null && c.rarity > lastSummonedCharacter.rarity)
            {
                lastSummonedCharacter = c;
            }

            rateTitle = this.lastSummonedCharacter.localizedRarityName.ToUpper() + " " + ScriptLocalization.TXT_SCRIPTS_Summoner_Summon.ToUpper();
            summonedEpicOrBetter = true;
        }

        this.m_Rarity2.text = c.localizedRarityName.ToUpper();
        this.m_RarityBanner.color = c.rarityColor;

        this.m_PropertyImage.SetSprite(ResourcePaths.PATH_PROPERTY_TYPE_ICONS + GSCharacter.ByClassID(c.classID).affinityImage);
        this.m_TxtName.text = c.localizedDisplayName.ToUpper();
        this.m_TxtBottom.text = c.localizedName.ToUpper();
        this.m_TxtDescFront.text = c.localizedStory;

        // The icon x position is chosen by the character count of the uppercased name, for example
        // 4 letters gives -127, 7 gives -184.7 and 9 or more gives -272; the -205 start value is
        // always overwritten.
        float newXpos = -205.0f;
        if (m_TxtName.text.Length <= 4)
        {
            newXpos = -127.0f;
        }
        else if (m_TxtName.text.Length <= 6)
        {
            newXpos = -157.0f;
        }
        else if (m_TxtName.text.Length <= 7)
        {
            newXpos = -184.7f;
        }
        else if (m_TxtName.text.Length <= 8)
        {
            newXpos = -212.0f;
        }
        else
        {
            newXpos = -272.0f;
        }

        this.m_PropertyImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(newXpos, this.m_PropertyImage.GetComponent<RectTransform>().anchoredPosition.y);

        this.SetupSkillsDisplay(c);

        if (duplicate)
        {
            this.m_Duration = this.m_SummonPortal.m_SummonDuration + 1.6f;
            this.m_TxtDescFront.text = string.Empty;
            this.SetMenuState(MenuState.heroDuplicate);
            // A null requirement, or no owned pieces for it, leaves the piece text as it was and
            // the bar at the 0 fill set at the top of Setup.
            this.m_RankupCraftReq = ClassDB.GetRankupItem(c.classID, c.rank);
            if (m_RankupCraftReq != null)
            {
                if (BlitzHelper.currentUser.items.ContainsKey(m_RankupCraftReq.reqKey))
                {
                    m_NewPieceCount = BlitzHelper.currentUser.items[m_RankupCraftReq.reqKey];
                    // The pre-summon count is the owned pieces minus the pieces just granted, so
                    // the bar starts from the old value. For example, owning 12 after receiving 5
                    // with 20 needed shows "7 / 20" and a 0.35 fill.
                    m_OldPieceCount = m_NewPieceCount - heroPieceQuantity;

                    this.txtHeroPieces.text = this.m_OldPieceCount + " / " + this.m_RankupCraftReq.reqVal;

                    float frac = m_OldPieceCount / (float)m_RankupCraftReq.reqVal;
                    SetRankBarFill(Mathf.Clamp(frac, 0, 1f));
                }
            }
        }
        else
        {
            this.m_Duration = this.m_SummonPortal.m_SummonDuration + 0.8f;
            this.SetMenuState(MenuState.heroInfo);
        }
    }

    /// <summary>
    /// Adds one piece per call and plays a sound; the caller decides how many calls to make. With
    /// no requirement the text reads "/ 0" and Max(…, 1) keeps the division defined; the clamp caps
    /// the fill, so 22 of 20 gives 1.
    /// </summary>
    public void PerformHeroPieceIncrease()
    {

        int rankupReq = (m_RankupCraftReq == null) ? 0 : m_RankupCraftReq.reqVal;

        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_hero_token_collect");
        m_OldPieceCount++;
        this.txtHeroPieces.text = this.m_OldPieceCount + " / " + rankupReq;

        float frac = m_OldPieceCount / Mathf.Max(rankupReq, 1f);
        SetRankBarFill(Mathf.Clamp(frac, 0, 1f));
    }

    private void SetMenuClosable(bool b)
    {
        this.m_isClosable = b;
    }

    /// <summary>
    /// SetActive is called only when the button's state differs from the flag; interactable is
    /// assigned on every frame.
    /// </summary>
    private void Update()
    {
        if (this.m_CloseButton.gameObject.activeInHierarchy != this.m_isClosable)
        {
            this.m_CloseButton.gameObject.SetActive(this.m_isClosable);
        }
        this.m_BackgroupCloseButon.interactable = this.m_isClosable;
    }

    /// <summary>
    /// Hides every box, then, for each skill group, sorts by awakenLevel and picks the highest
    /// entry not above the character's awakened level, falling back to the lowest. Only a chosen
    /// skill at awaken level 1 or below fills a box, so i counts filled boxes, and at most three
    /// are filled. The Sort reorders the character's own lists in place.
    /// </summary>
    private void SetupSkillsDisplay(Character c)
	{
		int i = 0;
		for (int j = i; j < this.m_SkillBoxes.Length; j++)
		{
			this.m_SkillBoxes[j].gameObject.SetActive(false);
		}
		foreach (List<GSSkill> current in c.rawSkills.Values)
		{
			if (i >= this.m_SkillBoxes.Length)
			{
				break;
			}
			else if (i < 3)
			{
				current.Sort((GSSkill x, GSSkill y) => x.awakenLevel.CompareTo(y.awakenLevel));
				GSSkill shownSkill = current.FindLast((GSSkill x) => x.awakenLevel <= c.awakenedLevel);
				if (shownSkill == null)
				{
					shownSkill = current[0];
				}
				if (shownSkill.awakenLevel <= 1)
				{
					Skill skill = Skill.FromStaticSkill(shownSkill, c, -1);
					this.m_SkillBoxes[i].gameObject.SetActive(true);
					this.m_SkillBoxes[i].Setup(skill);
					i++;
				}
			}
		}
	}

    /// <summary>
    /// Refuses to close while the portal is summoning, and during the tutorial before 5
    /// checkpoints; OnMenuClose repeats the parent notification and model hiding without these
    /// guards.
    /// </summary>
    public override void CloseMenu()
    {
        if (this.m_SummonPortal.m_isSummoning)
        {
            // No closing during Summoning
            return;
        }
        if (IntroTutorialManager.isTutorial && IntroTutorialManager.checkpointsCleared < 5)
        {
            Debug.LogWarning("CloseMenu is tutorial blocked!");
            return;
        }
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

        this.GetComponentInParent<menu_HeroSummoner>().ResultMenuClosed();
        this.m_SummonPortal.HideModels();

		// The VillageManager flag limits the prompt to once per session; if it is already set,
		// summonedEpicOrBetter stays true.
		if (VillageManager.Instance.hasSeenRateUsThisSession == false && summonedEpicOrBetter == true)
            {
			VillageManager.Instance.hasSeenRateUsThisSession = true;
			RateBox.Instance.Show(this.rateTitle, ScriptLocalization.TXT_SCRIPTS_RateBox_LikeDarkMoon, ScriptLocalization.TXT_SCRIPTS_RateBox_RateUs, ScriptLocalization.TXT_SCRIPTS_RateBox_NotNow);

			this.summonedEpicOrBetter = false;
		}
    }

    /// <summary>
    /// Toggles between the skill section and whichever layout matches a new or duplicate hero.
    /// </summary>
    public void Button_OpenSkills()
    {
        MenuState newMenuState = this.m_newHero ? MenuState.heroInfo : MenuState.heroDuplicate;

        if (m_SkillSection.activeInHierarchy)
        {
            SetMenuState(newMenuState);
        }
        else
        {
            SetMenuState(MenuState.heroSkills);
        }
    }

    public override void OnMenuClose()
    {
        this.GetComponentInParent<menu_HeroSummoner>().ResultMenuClosed();
        this.m_SummonPortal.HideModels();
    }

    private void SetRankBarFill(float pct)
    {
        this.m_RankBar.fillAmount = pct;
    }

    /// <summary>
    /// The only place in this class that makes the card closable again after Setup.
    /// </summary>
    public void Show()
    {
        this.SetMenuClosable(true);
        ZoopAnimation.StartZoop(this.m_Zoop.gameObject);
    }
}
