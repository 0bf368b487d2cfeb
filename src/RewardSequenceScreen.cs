/*
 * Plays a tap-to-advance reward reveal for a server response. It shows one card each for granted
 * characters, hero tokens, currencies, pets, items, energy and side-quest XP, then, when more than
 * one reward was counted, waits once more before closing. Setup measures the screen, counts the
 * rewards, hides other overlay canvases and starts StartSequence, which runs the Do coroutines in
 * a fixed order. Each Do coroutine fills the shared rewardCardItem and the text area, stores an
 * inactive copy in finalRewards, and waits in DisplayReward until BackgroundButtonPressed or
 * SkipButtonPressed sets MousePressed. DoCloseDown restores the hidden canvases, calls the
 * callback and the static event, and closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using Spine;
using ServerObjects;

public class RewardSequenceScreen : GameMenu
{
    /// <summary>
    /// Signature of the static completion event, which DoCloseDown raises without arguments.
    /// </summary>
    public delegate void RewardSquenceCompleted ();

    /// <summary>
    /// The chest skeleton skin is picked by this enum's member name, so every member name has to
    /// exist as a skin; for example Skintype.PVP sets the skin "PVP".
    /// </summary>
    public enum Skintype { Corbie, Events, Easy, Medium, Hard, PVP, Treasure };

    /// <summary>
    /// Static, so handlers stay subscribed across screen instances and fire at the end of every
    /// sequence, after closeCallback.
    /// </summary>
    public static event RewardSquenceCompleted OnRewardSquenceCompleted;
    public Button backgroundButton;
    public RewardCardItem rewardCardItem;
    public GameObject rewardCardItemPrefab;
    public GameObject ChestSkeleton;
    public GameObject CardSkeleton;
    public Skintype chestType = Skintype.Treasure;
    public Transform textAreaPosition;
    public Vector3 initialTextAreaPosition;
    public CanvasGroup cg;
    public GameObject zoopCounterTextGO;
    public Text zoopCounterText;
	public Text titleText;
	public Text typeText;
	public Text descriptionText;
    public Text yourrewardsText;
    public Camera cam;

    /// <summary>
    /// True when PreCountRewards returned 0, which means exactly one counted reward; the final wait
    /// is then skipped.
    /// </summary>
    private bool oneItemOnly;
    public GameObject skipButton;

    public bool isFinalSequence;
    private SkeletonAnimation chestAnim;
    private SkeletonAnimation cardAnim;

    public MeshRenderer CardRenderer;

    private ServerObj_Response response;
    /// <summary>
    /// The canvases this screen switched off; DoCloseDown turns exactly these back on, so it relies
    /// on DisableOverlayCanvases having run first.
    /// </summary>
    private List<Canvas> canvasesToDisable;
    private bool doneOnce;
    private bool isPVP = false;
    private bool skipFinal;
    /// <summary>
    /// Holds PreCountRewards' result (reward count minus one) until DoFinalSequence replaces it
    /// with the number of summary cards.
    /// </summary>
    private int rewardCounter = 0;
    public Transform RewardCardItemSpawnPos;
    public HeroTokenFillMenu heroTokenFillMenu;
    /// <summary>
    /// The hero and token count shown last; BackgroundButtonPressed passes them to the token fill
    /// menu when the current card is a hero piece.
    /// </summary>
    private GSCharacter currentCharacter;
    private int currentTokenQty;

    private Action closeCallback;

    public AndroidBackButton androidButton;

    private int staminaAdded;

    public enum Aspect { asp169, asp1610, asp43, asp54, asp32 };

    /// <summary>
    /// Scale drops as the key rises; key 9 gives 0.6 here, 0.8 in the 16:9 table and 0.75 in the
    /// 16:10 table.
    /// </summary>
    private Dictionary<int, float> rewardCardScales43 = new Dictionary<int, float>
    { {5, 1f }, { 6, 0.85f }, { 7, 0.75f }, { 8, 0.65f }, { 9, 0.6f }, { 10, 0.55f }, { 11, 0.5f }, { 12, 0.48f }, { 13, 0.45f } };

    private Dictionary<int, float> rewardCardScales169 = new Dictionary<int, float>
    { {5, 1f }, { 6, 1f }, { 7, 1f }, { 8, 0.9f }, { 9, 0.8f }, { 10, 0.75f }, { 11, 0.7f }, { 12, 0.65f }, { 13, 0.6f } };

    private Dictionary<int, float> rewardCardScales1610 = new Dictionary<int, float>
    { {5, 1f }, { 6, 1f }, { 7, 0.92f }, { 8, 0.82f }, { 9, 0.75f }, { 10, 0.68f }, { 11, 0.62f }, { 12, 0.58f }, { 13, 0.55f } };

    /// <summary>
    /// Inactive copies of each shown card, gathered in display order.
    /// </summary>
    private List<RewardCardItem> finalRewards = new List<RewardCardItem>();

    private float aspectRatio;

	/// <summary>
	/// X position the text area snaps to when a tap finishes its tween; AdjustTextSizes raises it
	/// to 520.
	/// </summary>
	private int titleTextXPosition = 315;

    private bool _mousePressed;

    /// <summary>
    /// Handshake flag: the tap and skip handlers set it, DisplayReward and DoFinalSequence wait on
    /// it, and DisplayReward clears it.
    /// </summary>
    public bool MousePressed
    {
        get { return _mousePressed;}
        set { _mousePressed = value; }
    }

    private int mousePressCount;

    /// <summary>
    /// Once the skip button sets this, the remaining Do coroutines still fill the cards and the
    /// summary list but no longer wait for taps.
    /// </summary>
    private bool skipAll;

    /// <summary>
    /// Set by DisplayReward for the card that is now waiting; it decides whether a tap opens the
    /// hero token fill menu.
    /// </summary>
    private bool hero;

    private bool useScale43;
    private Aspect currentAspect;

    /// <summary>
    /// Maps a rarity value to a card skeleton skin name. SetCharacterData and SetHeroData index it
    /// directly, so a rarity outside 1 to 6 throws KeyNotFoundException.
    /// </summary>
    public Dictionary<int, string> raritySkinNames = new Dictionary<int, string>
    {
        { 1, "Common" },
        { 2, "Rare" },
        { 3, "Very Rare" },
        { 4, "Epic" },
        { 5, "Legendary" },
        { 6, "Super_Legendary" },

    };

    public DB.SideQuestDB.SideQuest sideQuest;

    /// <summary>
    /// Enlarges the title and the text area and moves the title's snap X from 315 to 520; each call
    /// adds another LayoutElement, and Setup calls it once.
    /// </summary>
    public void AdjustTextSizes() {
        var titleLE = titleText.gameObject.AddComponent<LayoutElement>();
        titleLE.minHeight = 48;
        titleLE.preferredWidth = 500;
        textAreaPosition.GetComponent<RectTransform>().sizeDelta = new Vector2(810, 299);
        titleText.fontSize = 52;
        titleTextXPosition = 520;
    }

    public void Setup(ServerObj_Response response, Skintype chestType, Action closeCallback = null, DB.SideQuestDB.SideQuest sideQuest = null)
    {
        // StartCoroutine runs StartSequence up to its first yield before returning, so the blocker
        // raised here is lifted again before Setup ends.
        Singleton<LoadingManager>.Instance.EnableInputBlocker();

        // Example: 1920x1080 gives 1.78 and asp169, 2048x1536 gives 1.333 and asp43, and 1280x1024
        // gives 1.25 and asp54. Below 1.2 no branch runs, the text keeps its default sizes and
        // currentAspect keeps its default, asp169.
        aspectRatio = (float)Screen.width / Screen.height;

        if (aspectRatio >= 1.7f) {
            AdjustTextSizes();
            currentAspect = Aspect.asp169;
        } else if (aspectRatio >= 1.6f) {
            AdjustTextSizes();
            currentAspect = Aspect.asp1610;
        } else if (aspectRatio >= 1.333f) {
            AdjustTextSizes();
            currentAspect = Aspect.asp43;
        } else if (aspectRatio >= 1.2f) {
            AdjustTextSizes();
            currentAspect = Aspect.asp54;
        }

        this.response = response;
        this.chestType = chestType;
        this.sideQuest = sideQuest;
        this.closeCallback = closeCallback;
        // Example: one pet plus 100 coins counts 2 and is stored as 1, so the final wait runs; a
        // lone reward is stored as 0.
        rewardCounter = PreCountRewards();

        oneItemOnly = rewardCounter == 0;

        DisableOverlayCanvases();
        // The text area starts invisible; the first tap on a card sets its alpha to 1.
        cg.alpha = 0;

        isPVP = chestType == Skintype.PVP ? true : false;

        StartCoroutine(StartSequence());

    }

    IEnumerator StartSequence()
    {
        Singleton<LoadingManager>.Instance.DisableInputBlocker();
        androidButton.enabled = true;
        // The card already in the hierarchy becomes the main card, which every Do coroutine
        // rewrites in turn.
        rewardCardItem = GetComponentInChildren<RewardCardItem>();
        rewardCardItem.HeroGO.SetActive(false);
        rewardCardItem.anim.gameObject.SetActive(false);

        initialTextAreaPosition = textAreaPosition.localPosition;
        chestAnim = ChestSkeleton.GetComponent<SkeletonAnimation>();
        cardAnim = CardSkeleton.GetComponent<SkeletonAnimation>();
        chestAnim.skeleton.SetSkin(chestType.ToString());

        // Card graphics stay hidden until a tap calls EnableCardGFX(true).
        EnableCardGFX(false);
        // This order fixes both the display order and the order of finalRewards: characters, hero
        // tokens, currencies, pets, items, energy, then side-quest XP.
        yield return StartCoroutine(DoCharacters());
        yield return StartCoroutine(DoHeroes());
        yield return StartCoroutine(DoCurrencies());
        yield return StartCoroutine(DoPets());
        yield return StartCoroutine(DoItems());
        yield return StartCoroutine(DoStamina());
        yield return StartCoroutine(DoXP());
        zoopCounterTextGO.SetActive(false);

        // Skipping does not skip this wait: DoFinalSequence clears MousePressed, so another
        // background tap or skip press is still needed.
        if (!oneItemOnly)
            yield return StartCoroutine(DoFinalSequence());

        DoCloseDown();

    }

    IEnumerator DisplayReward(bool hero = false)
    {
        // A hero-piece card shows the token fill when it is tapped.
        this.hero = hero;
        // Ends on the frame after a tap or skip sets MousePressed, and clears the flag so the next
        // card waits for a new tap.
        while (!MousePressed)
           yield return null;
        MousePressed = false;
    }

    IEnumerator DoFinalSequence()
    {
        rewardCounter = finalRewards.Count;
        // From here on, BackgroundButtonPressed only sets the two flags and no longer replays the
        // card effects.
        isFinalSequence = true;

        MousePressed = false;
        skipFinal = false;

        yield return null;

        // Either flag ends the wait; in this mode a background tap sets both at once.
        while (!MousePressed && !skipFinal)
        {
            yield return null;
        }
      
    }

    private int PreCountRewards()
    {
        int count = 0;

        // With a null response the count stays 0, so the result is -1 and oneItemOnly is false.
        if (response != null)
        {
            count += response.unitsAdded != null ? response.unitsAdded.Count(x => x.Value!=null) : 0;
            // Hero-token items (hero pieces) and ordinary items are both counted here, because
            // DoHeroes and DoItems each show one card per item found in the DB.
            count += response.itemsAdded != null ? response.itemsAdded.Count(x => DB.ItemDB.GetItem(x.itemID) != null) : 0;
            // Uses the same filter as DoCurrencies, so currencies with zero or negative amounts
            // are neither counted nor shown.
            count += response.curAdded != null ? response.curAdded.Count(x => x != null && x.amount > 0) : 0;
            count += response.petAdded != null ? response.petAdded.Count(x => x != null) : 0;
            count += response.energyAdded > 0 ? 1 : 0;
            // A side quest always adds one XP card in DoXP.
            count += sideQuest != null ? 1 : 0;
        }

        // Subtracting one makes a single reward return 0, which Setup reads as oneItemOnly.
        count--;

        return count;
    }

    public void DisableOverlayCanvases()
    {
        // Every active Canvas in the scene, including those of other menus.
        Canvas[] canvases = FindObjectsOfType<Canvas>();
        canvasesToDisable = new List<Canvas>(canvases.Length);

        for (int i = 0; i < canvases.Length; i++)
        {
            // The reward overlay itself stays on.
            if (canvases[i].gameObject.name == "RewardSequenceOverlay")
                continue;

            // Only canvases that are enabled and in screen-space-overlay mode are switched off and
            // recorded, so DoCloseDown never turns on a canvas that was already off.
            if (canvases[i].enabled && canvases[i].renderMode == RenderMode.ScreenSpaceOverlay)
            {
                canvasesToDisable.Add(canvases[i]);
                canvases[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Handler for the background tap. In the final step it only ends the wait; otherwise it
    /// completes the current card's reveal at once and then signals DisplayReward.
    /// </summary>
    public void BackgroundButtonPressed()
    {
        if (isFinalSequence)
        {
            MousePressed = true;
            skipFinal = true;
            return;
        }

        // Jumps the chest animation on track 0 to its end time, so a tap finishes the opening
        // instead of waiting for it.
        if (chestAnim != null && chestAnim.state != null && chestAnim.state.GetCurrent(0) != null && chestAnim.state.GetCurrent(0).Time < chestAnim.state.GetCurrent(0).EndTime)
            chestAnim.state.GetCurrent(0).Time = chestAnim.state.GetCurrent(0).EndTime;

        // Does the same for the card animation, which plays on track 1.
        if (cardAnim != null && cardAnim.state != null && cardAnim.state.GetCurrent(1) != null && cardAnim.state.GetCurrent(1).Time < cardAnim.state.GetCurrent(1).EndTime)
            cardAnim.state.GetCurrent(1).Time = cardAnim.state.GetCurrent(1).EndTime;

        // The tweens are killed first so they cannot override the instant values set next;
        // DOLocalMoveX with duration 0 snaps the text area to titleTextXPosition.
        textAreaPosition.DOKill();
        cg.DOKill();
        textAreaPosition.DOLocalMoveX(titleTextXPosition, 0).SetEase(Ease.OutBack);
        cg.alpha = 1;

        // The zoop counter and zoop text are reset to full scale and alpha 1 in case a tween left
        // them partway through.
        zoopCounterTextGO.SetActive(true);
        zoopCounterTextGO.transform.DOKill();
        zoopCounterTextGO.transform.localScale = Vector3.one;

        rewardCardItem.zoopText.DOKill();
        rewardCardItem.zoopText.gameObject.transform.DOKill();
        rewardCardItem.zoopText.gameObject.SetActive(true);
        rewardCardItem.zoopText.color = new Color(rewardCardItem.zoopText.color.r, rewardCardItem.zoopText.color.g, rewardCardItem.zoopText.color.b, 1f);
        rewardCardItem.zoopText.gameObject.transform.localScale = Vector3.one;

        // Only DoHeroes calls DisplayReward(true); characters pass false, so their cards never
        // open this menu.
        if (hero)
        {
            heroTokenFillMenu.gameObject.SetActive(true);
            heroTokenFillMenu.Initialize(currentCharacter, currentTokenQty);
        }

        EnableCardGFX(true);

        // DisplayReward sees this on its next frame, clears it, and lets the Do coroutine move on
        // to the next reward.
        MousePressed = true;

    }

    IEnumerator DoCharacters()
    {
        if (response.unitsAdded != null)
        {

            foreach (KeyValuePair<int, unitDataObj> kvp in response.unitsAdded)
            {
                // Entries with a null value or an unknown class ID are skipped and show no card.
                GSCharacter c = kvp.Value != null ? GSCharacter.ByClassID(kvp.Value.classID) : null;

                if (c != null)
                {
                    // A quantity of 0 leaves the zoop text empty; SetupHero fills the text area
                    // and remembers the character.
                    SetCharacterData(rewardCardItem, c, 0);
                    SetupHero(c, 0);
                    rewardCardItem.rarityImage.gameObject.SetActive(true);
                    rewardCardItem.rarityImage.SetSprite(c.rarityIcon);

                    // The summary copy gets glow and particles, and because small is true it plays
                    // the electric current animation.
                    RewardCardItem rci = InstatiateRewardItem(true, true);
                    SetCharacterData(rci, c, 0, true);
                    finalRewards.Add(rci);

                    if (!skipAll)
                        yield return StartCoroutine(DisplayReward(false));
                }
            }
            // The rarity badge belongs only to character cards, so it is hidden once the loop
            // ends.
            rewardCardItem.rarityImage.gameObject.SetActive(false);
        }
        // Removes the hero frame and animation from the main card so the next coroutine starts
        // from a plain card.
        RewardCardItemDisableHeroStuff(false, false);
    }

    IEnumerator DoHeroes()
    {
        if (response.itemsAdded != null)
        {
            foreach (itemsAddedObj item in response.itemsAdded)
            {
                Item itemData = DB.ItemDB.GetItem(item.itemID);
                // Only items whose ID maps to a character through ByTokenID can be hero tokens.
                GSCharacter c = itemData != null ? GSCharacter.ByTokenID(itemData.ID) : null;

                if (c == null)
                    continue;

                // Hero pieces are the hero tokens. DoItems shows every other category, so each item
                // is shown exactly once between the two coroutines.
                if (itemData.category == (int)global::ItemCategory.HeroPiece)
                {
                    SetHeroData(rewardCardItem, c, item.quantity);
                    // Hero tokens show no description line, unlike characters.
                    SetTextDescriptions(c.localizedDisplayName.ToUpper() + " " + c.localizedName.ToUpper(), c.localizedRarityName, string.Empty, c.rarityColor, false);
                    // Remembered so that a tap can open the token fill menu with this hero and the
                    // granted quantity.
                    currentCharacter = c;
                    currentTokenQty = item.quantity;

                    RewardCardItem rci = InstatiateRewardItem(true, true);
                    SetHeroData(rci, c, item.quantity, true);
                    finalRewards.Add(rci);
                    if (!skipAll)
                        yield return StartCoroutine(DisplayReward(true));
                }
            }
        }
        RewardCardItemDisableHeroStuff(false, false);
    }

    IEnumerator DoCurrencies()
    {
        if (response.curAdded != null)
        {
            foreach (currAddedObj currency in response.curAdded)
            {
				if (currency != null && currency.amount > 0)
				{
					// SetCurrencyData replaces this empty title with the coin or crown name, so it
					// has to run after this call.
					SetTextDescriptions(string.Empty, I2.Loc.ScriptLocalization.TXT_SCRIPTS_Rewards_Resources.ToUpper(), string.Empty, new Color(1f, 0.92f, 0.44f, 1f), true);
                    SetCurrencyData(rewardCardItem, currency);

                    RewardCardItem rci = InstatiateRewardItem();
					SetCurrencyData(rci, currency);
                    finalRewards.Add(rci);

                    if (!skipAll)
                        yield return StartCoroutine(DisplayReward());
                }
            }
        }
    }

    IEnumerator DoPets()
    {
        if (response.petAdded != null)
        {
            foreach (Pet serverPet in response.petAdded)
            {
                // Server pets are converted first; a null result skips the pet.
                Pet petAdded = Pet.FromServer(serverPet);

                if (petAdded != null)
                {
                    // The pet's static skill text is used as the description.
                    SetTextDescriptions(petAdded.localizedName.ToUpper(), petAdded.localizedRarity.ToUpper(), petAdded.staticSkill.localizedDescription, petAdded.rarityColor, true);
                    SetPetData(rewardCardItem, petAdded);

                    RewardCardItem rci = InstatiateRewardItem();
                    SetPetData(rci, petAdded);
                    finalRewards.Add(rci);

                    if (!skipAll)
                        yield return StartCoroutine(DisplayReward());
                }
            }

        }
    }

    IEnumerator DoItems()
    {
        if (response.itemsAdded != null)
        {
            foreach (itemsAddedObj item in response.itemsAdded)
            {
                if (item != null)
                {
                    Item itemData = DB.ItemDB.GetItem(item.itemID);
                    if (itemData != null)
                    {
                        // Hero pieces were already shown by DoHeroes.
                        if (itemData.category != (int)global::ItemCategory.HeroPiece)
                        {
                            string typText = string.Empty;
                            // The item name picks the type label, with "key" checked before "xp";
                            // a name containing neither leaves the label empty.
                            if (itemData.name.ToLower().Contains("key"))
                                typText = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Rewards_Summoner.ToUpper();
                            else if (itemData.name.ToLower().Contains("xp"))
                                typText = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Rewards_XPResource.ToUpper();

                            SetTextDescriptions(itemData.localizedDisplayName.ToUpper(), typText, itemData.localizedDisplayDescription, new Color(1f, 0.92f, 0.44f, 1f), true);
                            SetItemData(rewardCardItem, itemData, item.quantity);

                            RewardCardItem rci = InstatiateRewardItem();
                            SetItemData(rci, itemData, item.quantity);
                            finalRewards.Add(rci);

                            if (!skipAll)
                                yield return StartCoroutine(DisplayReward());
                        }
                    }
                }
            }
        }
    }

    IEnumerator DoStamina()
    {
        if (response.energyAdded > 0)
        {
            // This lookup has to return an item, because the next line overwrites its image so the
            // card uses the energy icon.
            Item energy = DB.ItemDB.GetItem(72001);
            energy.img = "UI_Eco_Energy";
            SetTextDescriptions(energy.localizedDisplayName.ToUpper(), I2.Loc.ScriptLocalization.TXT_SCRIPTS_Rewards_Resources.ToUpper(), I2.Loc.ScriptLocalization.Data_GSTooltip_infoText_Energy, new Color(1f, 0.92f, 0.44f, 1f), true);
            // The energy amount is floored to an int for the quantity label.
            SetItemData(rewardCardItem, energy, Mathf.FloorToInt(response.energyAdded));
            RewardCardItem rci = InstatiateRewardItem();
            SetItemData(rci, energy, Mathf.FloorToInt(response.energyAdded));
            finalRewards.Add(rci);

            if (!skipAll)
                yield return StartCoroutine(DisplayReward());
        }
    }

    IEnumerator DoXP()
    {
        if (sideQuest != null)
        {
            // XP has no DB entry, so a bare Item is built with its own image and name; isXP makes
            // SetItemData use that image directly.
            Item xpItem = new Item();
            xpItem.img = "xp_v3";
            xpItem.name = "XP";
            SetTextDescriptions("XP", I2.Loc.ScriptLocalization.TXT_SCRIPTS_Rewards_Resources.ToUpper(), I2.Loc.ScriptLocalization.TXT_SCRIPTS_Rewards_XPDescription, new Color(1f, 0.92f, 0.44f, 1f), true);
            SetItemData(rewardCardItem, xpItem, Mathf.FloorToInt(sideQuest.giveExp), true);
            RewardCardItem rci = InstatiateRewardItem();
            SetItemData(rci, xpItem, Mathf.FloorToInt(sideQuest.giveExp), true);
            finalRewards.Add(rci);

            if (!skipAll)
                yield return StartCoroutine(DisplayReward());
        }
    }

    private RewardCardItem InstatiateRewardItem(bool showGlow = false, bool showParticles = false)
    {
        // Parented under the spawn point with unit scale and a fixed offset of 160 units up, then
        // kept hidden.
        GameObject rewardItemGO = Instantiate(rewardCardItemPrefab, RewardCardItemSpawnPos);
        rewardItemGO.transform.localScale = Vector3.one;
        rewardItemGO.transform.localPosition = new Vector3(0,160,0);

        RewardCardItem rci = rewardItemGO.GetComponent<RewardCardItem>();

        // If the prefab has no RewardCardItem, the null is returned unchanged.
        if (rci)
        {
            rci.glowImage.enabled = showGlow;
            rci.particles.SetActive(showParticles);
            rci.gameObject.SetActive(false);
        }
        return rci;
    }

    public void RewardCardItemDisableHeroStuff(bool hero, bool animEnabled)
    {
        rewardCardItem.HeroGO.SetActive(hero);
        rewardCardItem.anim.gameObject.SetActive(animEnabled);
        rewardCardItem.anim.enabled = animEnabled;
    }

    public void SetupHero(GSCharacter c, int qty)
    {

        SetTextDescriptions(c.localizedDisplayName.ToUpper() + " " + c.localizedName.ToUpper(), c.localizedRarityName, c.localizedRace, c.rarityColor, true);
        currentCharacter = c;
        currentTokenQty = qty;

    }

    /// <summary>
    /// Drives the shared text area; the description text is written even when its object is hidden.
    /// </summary>
    public void SetTextDescriptions(string title, string type, string description, Color typeColor, bool enableDescription)
    {
        titleText.text = title;
        typeText.text = type;
        typeText.color = typeColor;
        descriptionText.gameObject.SetActive(enableDescription);

            descriptionText.text = description;
    }

    private void SetItemData(RewardCardItem item, Item itemData, int qty, bool isXP = false)
    {
        item.currentItem.gameObject.SetActive(true);
        // Sets the skin on the shared card skeleton, so the main card and its copy get the same
        // value.
        cardAnim.initialSkinName = "default";

        item.zoopText.text = "x" + qty;
        // The glow colour follows the item's rarity through ColorConstants.
        item.cardGlowColor = ColorConstants.RarityColor(itemData.rarity);
        item.glowImage.enabled = true;
        // Particles are shown only for items whose name contains "key".
        item.showParticles = itemData.name.ToLower().Contains("key");
        item.particles.SetActive(item.showParticles);
        // XP passes a ready sprite name; other items look up their sprite by DB ID.
        item.currentItem.SetSprite(isXP ? itemData.img : DB.ItemDB.LoadSpriteImageName(itemData.ID));
        TurnOffHeroFrame(item);

        if (isXP)
            item.currentItem.myImg.transform.localPosition = new Vector3(0, +8, 0);
    }

    private void SetCharacterData(RewardCardItem item, GSCharacter c, int qty, bool small = false)
    {
        item.currentItem.gameObject.SetActive(true);
        // The skin comes from raritySkinNames; for example, rarity 4 gives "Epic".
        cardAnim.initialSkinName = raritySkinNames[c.rarity];
        item.glowImage.color = c.rarityColor;
        item.glowImage.enabled = true;

        if (qty > 0)
            item.zoopText.text = "x" + qty;
        else
            item.zoopText.text = Core.Str.EMPTY;

        // Only the summary copies play the electric current loop.
        if (small)
        {
            item.anim.gameObject.SetActive(true);
            item.anim.enabled = true;
            item.anim.Play("electric_current");
        }

        item.currentItem.SetSprite(ResourcePaths.PATH_HERO_ICONS + c.image);
        item.cardGlowColor = c.rarityColor;
        TurnOffHeroFrame(item);
    }

    private void SetHeroData(RewardCardItem item, GSCharacter c, int qty, bool small = false)
    {
        // Hero tokens use the hero frame instead of the plain item image.
        item.currentItem.gameObject.SetActive(false);
        item.HeroGO.SetActive(true);
        cardAnim.initialSkinName = raritySkinNames[c.rarity];
        item.glowImage.color = c.rarityColor;
        item.glowImage.enabled = true;

        if (qty > 0)
            item.zoopText.text = "x" + qty;
        else
            item.zoopText.text = Core.Str.EMPTY;

        if (small)
        {
            item.anim.gameObject.SetActive(true);
            item.anim.enabled = true;
            item.anim.Play("electric_current");
        }

        item.HeroImage.SetSprite(ResourcePaths.PATH_HERO_ICONS + c.image);
        item.cardGlowColor = c.rarityColor;
    }

    private void SetCurrencyData(RewardCardItem item, currAddedObj currency)
    {
        cardAnim.initialSkinName = "default";
        item.currentItem.gameObject.SetActive(true);
        item.zoopText.text = "x" + currency.amount;
        item.glowImage.enabled = false;

        string txt = string.Empty;

        switch (currency.currencyType)
        {
            case CurrencyManager.SOFT_CURRENCY_TYPE:
                item.currentItem.SetSprite(ResourcePaths.PATH_ITEM_AND_CURRENCY + "UI_Eco_Coin");
                txt = I2.Loc.ScriptLocalization.TXT_UI_Shop_Coins;
                break;
            case CurrencyManager.HARD_CURRENCY_TYPE:
                item.currentItem.SetSprite(ResourcePaths.PATH_ITEM_AND_CURRENCY + "UI_Eco_Crowns");
                txt = I2.Loc.ScriptLocalization.TXT_UI_Shop_Crowns;
                break;
            // An unknown currency logs an error, keeps the card's previous sprite and leaves the
            // title empty.
            default:
                Debug.LogError("trying to load an icon for an unknown currency: "+currency.currencyType);
                break;
        }
		titleText.text = txt.ToUpper();
		TurnOffHeroFrame(item);
    }

    private void SetPetData(RewardCardItem item, GSPet petAdded)
    {

        item.currentItem.gameObject.SetActive(true);
        cardAnim.initialSkinName = "default";
        // Pets show the unlock text instead of a quantity.
        item.zoopText.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Rewards_Unlock;
        item.cardGlowColor = petAdded.rarityColor;
        item.currentItem.SetSprite(ResourcePaths.PATH_PET_ICONS + petAdded.image);
        item.glowImage.enabled = true;
        TurnOffHeroFrame(item);
    }

    /// <summary>
    /// Hides the hero frame and its animation; every setter except SetHeroData calls this.
    /// </summary>
    private void TurnOffHeroFrame(RewardCardItem item)
    {
        item.HeroGO.SetActive(false);
        item.anim.gameObject.SetActive(false);
        item.anim.enabled = false;
    }

    /// <summary>
    /// Shows or hides the card renderer and both card canvases; particles appear only when enabling
    /// and when the card's showParticles is set.
    /// </summary>
    private void EnableCardGFX(bool enable)
    {
        CardRenderer.enabled = enable;

        rewardCardItem.canvasGlow.enabled = enable;
        rewardCardItem.canvasUI.enabled = enable;
        if(rewardCardItem.showParticles)
            rewardCardItem.particles.SetActive(enable);
        else
            rewardCardItem.particles.SetActive(false);
    }

    /// <summary>
    /// Waits half a second before toggling the card graphics, unless a tap has already happened.
    /// </summary>
    IEnumerator DelayCanvasEnableTrue(bool enable)
    {
        if(!MousePressed)
            yield return new WaitForSeconds(0.5f);

        EnableCardGFX(enable);
    }

    /// <summary>
    /// Ends the current card's wait, and makes the remaining cards build without waiting for taps.
    /// </summary>
    public void SkipButtonPressed()
    {
        MousePressed = true;
        skipAll = true;
    }


    private void DoCloseDown()
    {
        // Turns back on only the canvases that DisableOverlayCanvases switched off.
        foreach (Canvas c in canvasesToDisable)
        {
            c.enabled = true;
        }

        // Stops this behaviour's coroutines, including StartSequence, which called this method.
        StopAllCoroutines();

        // The per-call callback runs before the static event.
        if (closeCallback != null)
            closeCallback();

        if (OnRewardSquenceCompleted != null)
            OnRewardSquenceCompleted();
        // Releases the input blocker again before the menu closes.
        Singleton<LoadingManager>.Instance.DisableInputBlocker();
        CloseMenu();
    }
}
