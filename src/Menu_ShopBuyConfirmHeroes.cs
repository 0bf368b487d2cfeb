/*
 * Confirmation popup for buying one hero token from the shop's daily hero deal. Setup takes a
 * Shop_HeroDealItem and its parent menu_Shop, then UpdateValues copies the deal's name, rank
 * progress and rarity onto this panel. It also computes how many tokens are left today, sets the
 * price and its color, and disables the buy button once the daily limit is used up. Called again
 * with postPurchase true, UpdateValues also plays the bought animations and sends an analytics
 * purchase event. ButtonBuyConfirm hands the hero's class ID to the parent shop. While the object
 * is enabled, CurrencyChanged listens to currency updates and recolors the price.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

public class menu_ShopBuyConfirmHeroes : GameMenu
{
    [SerializeField] private Text txtRankProgress;
    [SerializeField] private Text txtRarity;
    [SerializeField] private Text txtDesc;
    [SerializeField] private Text txtCost;
    [SerializeField] private Text txtItemName;
    [SerializeField] private Text txtAvailableQ;
    [SerializeField] private Text txtMaxTokens;

    [SerializeField] private SimpleCharacterPortrait m_CharacterPortrait;
    [SerializeField] private SpriteSwapper imgCurrencyType;
    [SerializeField] private ProgressBarBehaviour rankProgressBar;
    [SerializeField] private Button buttonBuy;
    [SerializeField] private Image imgRarityBanner;
    [SerializeField] private RectTransform flyTarget;

    [SerializeField] private Sprite[] imageRefRarity;

    [SerializeField] private SkeletonGraphic buyHeroSkeletonAnim;

    /// <summary>
    /// Source deal for every displayed value; Setup must assign it before UpdateValues,
    /// GetSelectedClassID or ButtonBuyConfirm run, since UpdateValues and ButtonBuyConfirm
    /// dereference it without a null check.
    /// </summary>
    private Shop_HeroDealItem m_StoreObj;
    private menu_Shop shopParent;

    /// <summary>
    /// Cached by UpdateValues so ButtonBuyConfirm and CurrencyChanged can recheck affordability
    /// later; while it is null, both skip that check.
    /// </summary>
    private DB.StoreDB.StoreRarityRate m_rarityData;
    private bool m_userCanAfford;

    public menu_ShopBuyConfirmHeroes()
    {
    }

    public void Setup(Shop_HeroDealItem aStoreObj, menu_Shop myParent)
    {
        buyHeroSkeletonAnim.gameObject.SetActive(false);
        ZoopAnimation.StartZoop(gameObject);
        shopParent = myParent;
        // Clears the bar before UpdateValues sets it to the deal's current fill target.
        rankProgressBar.SetCurrentFill(0);
        m_StoreObj = aStoreObj;
        UpdateValues(false);

        // Display character
        m_CharacterPortrait.Initialize(aStoreObj.GetCharacter());

        gameObject.SetActive(true);
    }

    public int GetSelectedClassID()
    {
        // Returns 0 when there is no deal or the deal has no character.
        if (m_StoreObj != null && m_StoreObj.GetCharacter() != null)
            return m_StoreObj.GetCharacter().classID;

        return 0;
    }

    public void UpdateValues(bool postPurchase)
    {
        // Re-enabled on every call; only the sold-out branch below turns it off again, so each
        // refresh recomputes the button state from scratch.
        buttonBuy.interactable = true;
        txtItemName.text = m_StoreObj.txtName.text;
        txtRankProgress.text = m_StoreObj.txtRankProgress.text;

        // Remaining today = rarity day limit minus tokens already bought for this class, e.g. maxQ
        // 5 with 2 bought gives 3; a result of 0 or below counts as sold out further down.
        int currAvailable = DB.StoreDB.GetHeroRarityDayLimit(m_StoreObj.GetCharacter().rarity).maxQ - BlitzHelper.currentUser.dailyShopHero.GetBoughtQ(m_StoreObj.GetCharacter().classID);

        rankProgressBar.SetCurrentFill(m_StoreObj.progressBar.CurrentFillTarget);

        DB.StoreDB.StoreRarityRate rarityData = DB.StoreDB.GetRarityData(m_StoreObj.GetCharacter().rarity);

        if (postPurchase)
        {
            // Play a purchased animation
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_shop_newitems_herotokens");

            // Flies one hero piece from the portrait to flyTarget.
            SpriteFlyer.CreateFlyingHeroPiece(SpriteFlyer.FlyerAnimType.HeroPieceBuyAnim, m_CharacterPortrait.transform, flyTarget, 1, m_StoreObj.GetCharacter());
            m_CharacterPortrait.transform.DOPunchScale(new Vector3(0.3f, 0.3f), 0.2f, 10, 1);

            buyHeroSkeletonAnim.gameObject.SetActive(true);
            buyHeroSkeletonAnim.AnimationState.SetAnimation(0, "Hero_Frame", false);
            buyHeroSkeletonAnim.AnimationState.Update(0);

            // The analytics item id is the character id followed by " token".
            string purchasedItemStr = m_StoreObj.GetCharacter().id + " token";
            Singleton<AnalyticsManager>.Instance.PurchaseMade(purchasedItemStr, purchasedItemStr, 1, rarityData.cost, "Coins", analyticsContext: menu_Shop.StoreCategory.deals.ToString(), elapsedTime: 0);
        }

        txtAvailableQ.gameObject.SetActive(true);
        txtAvailableQ.text = ScriptLocalization.TXT_SCRIPTS_Shop_HeroTokensAvailable + " <color=#01fe73> x" + currAvailable + " </color>";

        if (currAvailable <= 0)
        {
            txtAvailableQ.gameObject.SetActive(false);
            txtMaxTokens.gameObject.SetActive(true);
            buttonBuy.interactable = false;
        }
        else
        {
            txtMaxTokens.gameObject.SetActive(false);
        }

        txtRarity.text = m_StoreObj.txtRarity.text;

        // Rarity is used 1-based: rarity 1 selects imageRefRarity[0], so the array needs one
        // sprite per rarity value.
        imgRarityBanner.sprite = imageRefRarity[m_StoreObj.GetCharacter().rarity - 1];

        m_rarityData = rarityData;
        txtCost.text = rarityData.cost.ToString();
        // The third argument is false here and true in ButtonBuyConfirm; this call only reads the
        // result.
        m_userCanAfford = BlitzHelper.currentUser.UserHasResources(rarityData.currencyID, rarityData.cost, false);

        Color costColor = Color.white;
        // The soft currency gets the coin icon; any other currency id gets the crown icon.
        if (rarityData.currencyID == CurrencyManager.SOFT_CURRENCY_TYPE)
            imgCurrencyType.SetSprite(ResourcePaths.PATH_ITEM_AND_CURRENCY + "UI_Eco_Coin");
        else
            imgCurrencyType.SetSprite(ResourcePaths.PATH_ITEM_AND_CURRENCY + "UI_Eco_Crowns");

        if (!m_userCanAfford)
            costColor = ColorConstants.outOfResources;

        txtCost.color = costColor;

        // The button is greyed out exactly when it is not interactable, which here means the daily
        // limit is reached.
        UIDesaturater.SetDesaturated(buttonBuy.gameObject, !buttonBuy.interactable);
    }

    public void ButtonBuyConfirm()
    {
        // Uses the affordability last computed by UpdateValues or CurrencyChanged; when no rarity
        // data is cached yet, the purchase goes ahead.
        if (m_rarityData != null && !m_userCanAfford)
        {
            // Repeats the check with the third argument true, ignores the result, and returns
            // without buying.
            BlitzHelper.currentUser.UserHasResources(m_rarityData.currencyID, m_rarityData.cost, true);
            return;
        }

        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        // Skips the buy request while the parent shop is still waiting on a server reply, so
        // repeated taps don't send duplicates.
        if (!shopParent.IsWaitingForServer)
            shopParent.BuyDailyHeroConfirmed(m_StoreObj.GetCharacter().classID);
    }

    public override void CloseMenu()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.BACK);
        ZoopAnimation.StartZoop(gameObject, false);
    }

    /// <summary>
    /// The change amounts and source are ignored; affordability is recomputed from the cached price
    /// and only the price color changes, not the buy button.
    /// </summary>
    private void CurrencyChanged(long crownChange, long coinChange, string source)
    {
        if (m_rarityData == null)
            return;

        m_userCanAfford = BlitzHelper.currentUser.UserHasResources(m_rarityData.currencyID, m_rarityData.cost, false);
        if (!m_userCanAfford)
            txtCost.color = ColorConstants.outOfResources;
        else
            txtCost.color = Color.white;
    }


    protected override void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps one handler attached only while
        // the menu is visible.
        CurrencyManager.OnCurrencyUpdate += CurrencyChanged;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        CurrencyManager.OnCurrencyUpdate -= CurrencyChanged;
        base.OnDisable();
    }
}
