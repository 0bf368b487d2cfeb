/*
 * Runs the store screen. Picking a tab rebuilds either a scrolling list of store entries or a
 * deals panel holding a pack scroller and three daily hero offers, and purchases pass through
 * confirmation submenus before reaching the server. SetMenuState filters StoreDB entries and
 * instantiates list items. BuyItem checks tutorial, pending-request, lock and affordability
 * conditions before opening the confirm menu. BuyItemConfirmed and BuyDailyHeroConfirmed send
 * requests and refresh the screen from the response, with waitingForServerResponse set while a
 * request is pending. SetupHeroDeals starts a short lock, counted down in Update, that blocks tabs
 * and hero selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;
using DB;

public class menu_Shop : GameMenu
{
    /// <summary>
    /// Values start at 1, so tab index i in categoryToggles and selectionImages matches category i
    /// + 1. ButtonTabClicked casts its int argument straight to this enum.
    /// </summary>
    public enum StoreCategory
    {
        deals = 1,
        keys = 2,
        currencies = 3,
        packs = 4,
    }
    /// <summary>
    /// Mirrors m_MenuState as an int. ButtonTabClicked compares against it to ignore clicks on the
    /// open tab, and purchase analytics report it by name.
    /// </summary>
    private int currentTab = (int)StoreCategory.deals;

    /// <summary>
    /// Store entry ID that is the only purchasable entry while isTutorial is set; BuyItem rejects
    /// every other ID during the tutorial.
    /// </summary>
    const int tutStoreKeyID = 90205;

    [SerializeField]
    private Text txtHeroRestTime = null;
    [SerializeField]
    private ScrollBox purchasesList = null;
    [SerializeField]
    private GameObject panelDeals = null;
    [SerializeField]
    private GameObject panelItems = null;
    [SerializeField]
    private GameObject[] dots = null;
    [SerializeField]
    private Shop_HeroDealItem[] heroDealItems = null;
    [SerializeField]
    private menu_ShopBuyConfirm menuConfirmBuy = null; 
    [SerializeField]
    private menu_ShopBuyFailed menuBuyFail = null;
    [SerializeField]
    private menu_ShopOOR menuOOR = null;
    [SerializeField]
    private submenu_ShopPotentialSummons potentialSummonsMenu = null;
    [SerializeField]
    private menu_ShopBuyConfirmHeroes menuConfrmHeroes = null;
    [SerializeField]
    private subMenu_ShopPacksScroller menuPackScroller = null;

    [SerializeField]
    private Button[] categoryToggles = null;
    [SerializeField]
    private Image[] selectionImages = null;

    public menu_ShopPackPreview menuShopPackPreview;

    public RectTransform flySpriteAnchorCoin;
    public RectTransform flySpriteAnchorCrown;
    public RectTransform flySpriteAnchorStamina;

    /// <summary>
    /// Tab last built by SetMenuState. It starts at -1, so the first SetMenuState call never
    /// returns early.
    /// </summary>
    private int prevSelectedTab = -1;
    /// <summary>
    /// Number of deals-tab packs with a front image, capped at three.
    /// </summary>
    private int pickCount = 0;

    private StoreCategory m_MenuState = StoreCategory.deals;
    public StoreCategory CurrentMenuState { get { return m_MenuState; } }



    /// <summary>
    /// Seconds until the daily hero offer resets. Update counts it down each frame while it is
    /// positive and writes it into txtHeroRestTime.
    /// </summary>
    private float heroResetSecondsRemaining = 0;
    /// <summary>
    /// Seconds left on the lock started by SetupHeroDeals. While it is positive, tab switching,
    /// hero selection, key info and list purchases are ignored; -1 means unlocked.
    /// </summary>
    private float dailyHeroAnimMenuLockTime = -1;

    /// <summary>
    /// Set when a purchase request is sent and cleared in its response callback. BuyItem and the
    /// confirm menu's ButtonOk check it so no second request goes out while one is pending.
    /// </summary>
    private bool waitingForServerResponse = false;
    public bool IsWaitingForServer { get { return waitingForServerResponse; } }

    public bool tutorialKeyBought;
    public bool isTutorial;

    private void OnEnable()
    {
        // Closes the hero grid menu if one exists, so it does not stay open beneath the store.
        if (UnityEngine.Object.FindObjectOfType<menu_HeroGrid>() != null)
        {
            UnityEngine.Object.FindObjectOfType<menu_HeroGrid>().CloseMenu();
        }
    }

    public override void CloseMenu()
    {
        // Closes the pack preview together with the store, then restores the village top and
        // bottom bars that Setup changed.
        if (menuShopPackPreview != null)
        {
            menuShopPackPreview.CloseMenu();
        }
        VillageManager.Instance.SetTopVisible(true, true, true, true, true, true, true, false );
        VillageManager.Instance.SetBottomVisible(true);
        base.CloseMenu();
    }

    public void Refresh()
    { 
    }

    public void Setup(StoreCategory forceCategory = StoreCategory.deals, bool isTutorial = false, bool forceRefresh = false, LocalUser.UserResoureType forceType = LocalUser.UserResoureType.none)
    {
        // The pack preview is created once, asynchronously, and kept hidden. Until the callback
        // runs the field stays null, so calling Setup again before then requests another one.
        if (menuShopPackPreview == null)
        {
            VillageManager.Instance.OpenMenuAsync<menu_ShopPackPreview>(VillageManager.MenuType.Menu_ShopPackPreview, (menu) => {
                this.menuShopPackPreview = menu;
                menu.gameObject.SetActive(false);
            });
        }
        VillageManager.Instance.SetTopVisible(true, false, true, false, false, true, false, true);

        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_shop_open");
        this.isTutorial = isTutorial;
        // forceRefresh lets a reopen rebuild the tab that was open last time; without it
        // SetMenuState returns early when forceCategory equals prevSelectedTab.
        SetMenuState(forceCategory, forceRefresh, forceType);
        if (heroDealItems != null)
			SetupHeroDeals();


        // The countdown is only reset when the user has a daily hero offer; otherwise the previous
        // value keeps counting down in Update.
        if (BlitzHelper.currentUser.dailyShopHero != null)
        {
           heroResetSecondsRemaining = DBTimeHelper.SecondsUntilTimestamp((int)BlitzHelper.currentUser.dailyShopHero.resetTS);
      }
       
        Singleton<LoadingManager>.Instance.HideSmallLoad();
    }

    public void SetMenuState(StoreCategory storeCat, bool forceRefresh = false, LocalUser.UserResoureType forceType = LocalUser.UserResoureType.none)
    {
        // Reselecting the tab that is already built does nothing unless forceRefresh is set, which
        // BuyItemConfirmed uses to rebuild after a purchase.
        if ((int)storeCat == prevSelectedTab && !forceRefresh)
        {
            return;
        }
        currentTab = (int)storeCat;
        m_MenuState = storeCat;

        panelDeals.SetActive(false);
        panelItems.SetActive(false);

        purchasesList.Clear();
        // Shows only the selection image at index category minus one. For example, keys (2) shows
        // selectionImages[1] and hides the others.
        for (int i = 0; i < categoryToggles.Length; i++)
        {
            if ((int)storeCat == i + 1)
            {
                selectionImages[i].gameObject.SetActive(true);
            }
            else
            {
                selectionImages[i].gameObject.SetActive(false);
            }
        }

        if (storeCat != StoreCategory.deals)
        { 
            panelItems.SetActive(true);

            // Packs use their own list item prefab; every other non-deals category uses the
            // generic shop prefab.
            string loadPath = "UI/listItems/listItem_Shop";
            if (storeCat == StoreCategory.packs)
            {
                loadPath = "UI/listItems/listItem_ShopPack";
            }


           

            List<StoreDB.StoreObj> itemsList = StoreDB.GetStoreItems((int)storeCat);
            
            // Entries are shown in ascending order value, whatever order StoreDB returns them in.
            itemsList = itemsList.OrderBy(va => va.order).ToList();

            List<int> invalidatedIDs = new List<int>();
            if (itemsList != null)
            {
                // start by getting a list of all invalidated entries
                foreach (StoreDB.StoreObj obj in itemsList)
                {
                    // Any entry can hide another by naming that entry's ID in hideStoreItemID. All
                    // such IDs are collected before anything is shown, so an entry whose
                    // hideStoreItemID is 501 also hides entry 501 when 501 sorts earlier.
                    if (obj.hideStoreItemID != 0 && !invalidatedIDs.Contains(obj.hideStoreItemID))
                        invalidatedIDs.Add(obj.hideStoreItemID);
                }


                foreach (StoreDB.StoreObj obj in itemsList)
                {
                    // no not display invalidated entries
                    if (invalidatedIDs.Contains(obj.ID))
                        continue;

                    // A nonzero limitTime is an expiry timestamp, and entries already past it are
                    // skipped. Real-money entries are skipped when they have no Android IAP record
                    // or the purchaser has no product metadata for them; the confirm menu reads
                    // its price text from that metadata.
                    if (obj.limitTime != 0 && DBTimeHelper.SecondsUntilTimestamp(obj.limitTime) < 0)
                        continue;
                    else if (obj.IAPID > 0)
                        {
                        if (StoreDB.GetAndroidIAP(obj.IAPID) == null)
                        {
                            Debug.LogWarning("store item SKIPPING(no storeDB entry):: " + obj.name + " iapID: " + obj.IAPID);
                            continue;
                        }
                        if (FindObjectOfType<VALBEVIK.IAPPurchaser>().GetProductMetadata(StoreDB.GetAndroidIAP(obj.IAPID).productID) == null)
                        {
                            Debug.LogWarning("store item SKIPPING(no metadata):: " + obj.name + " iapID: " + obj.IAPID);
                            continue;
                        }
                    }
                    
                        // Each entry gets a freshly instantiated prefab whose click calls back
                        // into BuyItem. The last Setup flag is true, while in the tutorial, for
                        // every entry except the tutorial key.
                        RectTransform targetItem = GameObject.Instantiate<GameObject>(Resources.Load(loadPath) as GameObject).GetComponent<RectTransform>();
                    targetItem.GetComponent<listItem_Shop>().Setup(obj, false, BuyItem, obj.ID != tutStoreKeyID && isTutorial);
                    purchasesList.AddItem(targetItem);
                }

            }
        }
        else if (storeCat == StoreCategory.deals)
        {
            // Deals tab: the pack scroller is fed pack-category entries, after removing those
            // without a frontImage.
            panelDeals.SetActive(true);

                var itemsShop = StoreDB.GetStoreItems((int)StoreCategory.packs);
                
                StoreDB.StoreObj[] selectedShopItems =
                    new StoreDB.StoreObj[3];
                


                for (int i = 0; i < itemsShop.Count; i++)
                {
                if (String.IsNullOrEmpty(itemsShop[i].frontImage))
                {

                    // Stepping i back after RemoveAt makes the next pass look at the element that
                    // just shifted into slot i, so no element is skipped.
                    itemsShop.RemoveAt(i);
                    i--;
                    continue;
                }
                }

                // For example, five remaining packs give pickCount 3 and two give 2. The scroller
                // is only set up when at least one pack remains.
                pickCount = itemsShop.Count >= 3 ? 3 : itemsShop.Count;
                if (itemsShop.Count > 0)
                {
                    menuPackScroller.Setup(itemsShop.ToArray());
                }
            }
            

        

            // Runs for every tab and jumps to the section for the requested resource: coins to
            // 0.8, gold to 0.2, kitsune to the end, anything else to the start.
            if (forceType == LocalUser.UserResoureType.coins)
            {
                purchasesList.ScrollToNormalized(new Vector2(0.8f, 0));
            }
            else if (forceType == LocalUser.UserResoureType.gold)
            {
                purchasesList.ScrollToNormalized(new Vector2(0.2f, 0));
            }
            else if (forceType == LocalUser.UserResoureType.kitsune)
            {
                purchasesList.ScrollToNormalized(new Vector2(1f, 0));
            }
            else
            {
                purchasesList.ScrollToNormalized(new Vector2(0f, 0));
            }
            
            // Recorded after the build, so the check at the top compares against the tab actually
            // on screen.
            prevSelectedTab = (int)storeCat;
    }

    /// <summary>
    /// Takes a store entry directly. During the tutorial it ignores everything but the key, and it
    /// ignores real-money entries; otherwise it opens the confirm menu without the pending-request,
    /// lock or affordability checks that the list-item overload makes.
    /// </summary>
    public void BuyItem(StoreDB.StoreObj storeObj)
    {
        if (isTutorial && storeObj.ID != tutStoreKeyID)
            return;


        if (storeObj.IAPID > 0)
            return;

            Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
            menuConfirmBuy.Setup(storeObj, this);

        }

    /// <summary>
    /// Click handler for list items. It checks, in order, the tutorial key, a pending request and
    /// random-chance rewards, and only then the IAP, lock and affordability conditions.
    /// </summary>
    public void BuyItem(listItem_Shop selectedItem)
    {

        if (isTutorial && selectedItem.m_StoreObj.ID != tutStoreKeyID)
                return;

        if (waitingForServerResponse == true)
            return;

        List<CraftingDB.QuantityChanceItem> crafting = CraftingDB.FlattenCraftQC(selectedItem.m_StoreObj.craftingID);
        bool hasSpecialChance = false;
        if (crafting != null && crafting.Count > 0)
        foreach (CraftingDB.QuantityChanceItem qac in crafting)
        {
            // A chance below 1 marks a randomised reward. Such an entry opens the confirm menu at
            // once, even while the hero lock is active or the user cannot afford it.
            if (qac.chance < 1)
            {
                Debug.Log("SKIPPING!");
                menuConfirmBuy.Setup(selectedItem.m_StoreObj, this);
                return;

            }
        }

        // Real-money list items stop here, unless they have random rewards, in which case they
        // already opened the confirm menu above.
        if (selectedItem.IsIAPItem())
            return;

        if (dailyHeroAnimMenuLockTime > 0)
            return;
        // The confirm menu opens only when UserCanAfford, called with true, reports the user can
        // pay.
        if (selectedItem.UserCanAfford(true) == false)
        {
            return;
        }

        menuConfirmBuy.Setup(selectedItem.m_StoreObj, this);
    }

    /// <summary>
    /// Ignored during the daily hero lock; otherwise opens the hero confirmation submenu for the
    /// chosen deal.
    /// </summary>
    public void HeroDealItemSelected(Shop_HeroDealItem selectedItem)
    {
        if (dailyHeroAnimMenuLockTime > 0)
            return;

        menuConfrmHeroes.Setup(selectedItem, this);
    }

    /// <summary>
    /// Sends a daily hero purchase with quantity 1 for classID. The callback redraws the hero deals
    /// when items were added, stores any returned dailyShopHero, refreshes the confirm submenu only
    /// if it still shows this class, and then clears the pending flag.
    /// </summary>
    public void BuyDailyHeroConfirmed(int classID)
    {
        waitingForServerResponse = true;

        ServerManager.Instance.SendMSG_storeBuyDailyHero(classID, 1, (ServerObjects.ServerObj_Response servResponse) =>
        { 
            if (servResponse.itemsAdded != null)
            {
                // refresh menu
                SetupHeroDeals();
            }

            if (servResponse.dailyShopHero != null)
            {
                BlitzHelper.currentUser.dailyShopHero = servResponse.dailyShopHero;
            }

            if (menuConfrmHeroes.GetSelectedClassID() == classID)
            {
                menuConfrmHeroes.UpdateValues(true);
            }

            waitingForServerResponse = false;
            return;

        });
    }
    
    /// <summary>
    /// Sends the store craft request for a currency-priced entry, but only if the tutorial has not
    /// already had its key bought.
    /// </summary>
    public void BuyItemConfirmed(StoreDB.StoreObj selectedItem)
    {

      if (IntroTutorialManager.isTutorial && tutorialKeyBought == true)
            return;
        waitingForServerResponse = true;
        ServerManager.Instance.SendMSG_villageCraft(
                selectedItem.craftingID,
                "store",
                -10,
                (ServerObjects.ServerObj_Response respObj) =>
                {
                    // The cost pair holds the currency type as Key and the amount as Value. Types
                    // other than hard or soft currency are labelled Unknown for analytics.
                    KeyValuePair<int, int> cost = DB.StoreDB.GetStoreItemCost(selectedItem.craftingID);
                    string currencyType = cost.Key  == CurrencyManager.HARD_CURRENCY_TYPE ? "Crowns" : cost.Key  == CurrencyManager.SOFT_CURRENCY_TYPE ? "Coins" : "Unknown";
                    string itemName = "craftingID_" + selectedItem.craftingID;

                    if (respObj != null)
                    {
                        // Adds item quantities plus one for each unit and one for each pet. For
                        // example, items of 3 and 2 plus one pet give 6.
                        int purchaseCount = 0;
                        if (respObj.itemsAdded != null)
                        {
                            foreach (ServerObjects.itemsAddedObj item in respObj.itemsAdded)
                            {
                                purchaseCount += item.quantity;
                            }

                        }
                        if (respObj.unitsAdded != null)
                        {
                            foreach (var unit in respObj.unitsAdded)
                            {
                                purchaseCount++;
                            }
                        }

                        if (respObj.petAdded != null)
                        {
                            foreach (Pet p in respObj.petAdded)
                            {
                                purchaseCount++;
                            }
                        }

						

                        if (respObj.success)
                        {
                            // Only a successful response that added something rebuilds the current
                            // tab, starts the confirm menu's reward display and records the
                            // purchase. Stamina counts as added whenever it is zero or more.
                            if (respObj.itemsAdded != null || respObj.curAdded != null 
                                || respObj.petAdded != null || respObj.stamina >= 0 || respObj.quickLootStamina > 0)
                            {
                                SetMenuState(CurrentMenuState, true);
                                menuConfirmBuy.ItemBought(selectedItem, respObj, this);
                                
                                Singleton<AnalyticsManager>.Instance.PurchaseMade(selectedItem.name, itemName, purchaseCount, cost.Value, currencyType, null, ((StoreCategory)currentTab).ToString());
                            }                                
                        }
                        else
                        {
                            menuBuyFail.Setup();

                               
                                Singleton<AnalyticsManager>.Instance.PurchaseFailed(selectedItem.name, itemName, purchaseCount, cost.Value, currencyType, null, ((StoreCategory)currentTab).ToString());
                            
                        }
                    }
                    else
                    {

                        // With no response nothing can be counted, so the failure analytics fall
                        // back to descQuantity.
                        Singleton<AnalyticsManager>.Instance.PurchaseFailed(selectedItem.name, itemName, selectedItem.descQuantity, cost.Value, currencyType, null, ((StoreCategory)currentTab).ToString());
                    }

                    // Runs on every path, including failure and a null response. tutorialKeyBought
                    // is therefore set even after a failed purchase, and the tutorial guard above
                    // then blocks further buys.
                    waitingForServerResponse = false;
                    tutorialKeyBought = true;
                    // Buying either current new-buy pack reruns the full Setup with the packs
                    // category.
                    if (selectedItem.ID == StoreDB.s_CurrentNewBuyPackA|| selectedItem.ID == StoreDB.s_CurrentNewBuyPackB)
                    {
                        Setup(StoreCategory.packs);
                    }

                   // refresh
                    if (respObj != null && respObj.curAdded != null)
                    {
                        // When currency was added, every list entry is told to update. This runs
                        // after the forced rebuild above, so it reaches the new entries.
                        for (int i = 0; i < purchasesList.GetCount(); i++)
                        {
                            var listItem = (purchasesList.GetItem(i)).GetComponent<listItem_Shop>();
                            listItem.CurrencyUpdated();

                        }
                    }
            });
    }

    /// <summary>
    /// Joins the three offered class IDs into one string; for example, 12, 7 and 30 give "12730".
    /// When it differs from the string saved in PlayerPrefs, the offer is treated as new, so the
    /// played flag is reset and the reveal sound and animation run once.
    /// </summary>
    private void SetupHeroDeals()
    {
        if (BlitzHelper.currentUser.dailyShopHero != null)
        {
            string combinedValues = BlitzHelper.currentUser.dailyShopHero.classID1.ToString() + string.Empty
                + BlitzHelper.currentUser.dailyShopHero.classID2.ToString() + string.Empty
                + BlitzHelper.currentUser.dailyShopHero.classID3.ToString();

            if (combinedValues != PlayerPrefs.GetString("dailyHeroCombinedIDs", string.Empty))
            {
                PlayerPrefs.SetInt("dailyHeroResetAnimPlayed", 0);
                PlayerPrefs.SetString("dailyHeroCombinedIDs", combinedValues);
            }
        }
        dailyHeroResetAnimPlayed = (PlayerPrefs.GetInt("dailyHeroResetAnimPlayed", 0) == 1) ? true : false;

        if (BlitzHelper.currentUser.dailyShopHero != null)
        {
            if (dailyHeroResetAnimPlayed == false)
            {
                Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_area_unlock");
            }

            // Starts the 1.3-second lock counted down in Update and disables every tab toggle
            // until it ends.
            dailyHeroAnimMenuLockTime = 1.3f;
            for (int i = 0; i < categoryToggles.Length; i++)
            {
                categoryToggles[i].interactable = false;
            }

            // Each slot receives the user's unit for its class, a fixed second argument, the
            // selection callback, whether to animate the reveal, and a delay staggered 0.2 s
            // apart.
            heroDealItems[0].Setup(BlitzHelper.currentUser.GetUnitByClassID(BlitzHelper.currentUser.dailyShopHero.classID1), 0, HeroDealItemSelected, !dailyHeroResetAnimPlayed, 0.2f);
            heroDealItems[1].Setup(BlitzHelper.currentUser.GetUnitByClassID(BlitzHelper.currentUser.dailyShopHero.classID2), 5, HeroDealItemSelected, !dailyHeroResetAnimPlayed, 0.4f);
            heroDealItems[2].Setup(BlitzHelper.currentUser.GetUnitByClassID(BlitzHelper.currentUser.dailyShopHero.classID3), 8, HeroDealItemSelected, !dailyHeroResetAnimPlayed, 0.6f);
        }

        // Marked as played whether or not an offer exists, so later calls skip the reveal until
        // the offered IDs change.
        PlayerPrefs.SetInt("dailyHeroResetAnimPlayed", 1);
        dailyHeroResetAnimPlayed = true;
    }

    void Update()
    {
        // When the lock reaches zero the toggles are re-enabled, except in the tutorial, where
        // they stay disabled.
        if (dailyHeroAnimMenuLockTime > 0)
        {
            dailyHeroAnimMenuLockTime -= Time.deltaTime;
            if (dailyHeroAnimMenuLockTime <= 0)
            {
                if (!isTutorial) {
                    for (int i = 0; i < categoryToggles.Length; i++) {
                        categoryToggles[i].interactable = true;
                    }
                }
            }
        }

        // The text is relocalized every frame while time remains; once the countdown passes zero
        // the last shown value stays.
        if (heroResetSecondsRemaining > 0)
        {
            heroResetSecondsRemaining -= Time.deltaTime;
            LocUtil.LocalizeAndAssignText(txtHeroRestTime, "TXT_SCRIPTS_Shop_NewHeroesIn", new object[] { TimeStringConverter.SecToString((int)heroResetSecondsRemaining, TimeStringConverter.timeFormat.dayHourMinSec_Letters) });
        }
    }

    private void CloseSubmenus()
    {
        menuConfirmBuy.gameObject.SetActive(false);
        menuBuyFail.gameObject.SetActive(false);
        potentialSummonsMenu.gameObject.SetActive(false);
        menuConfrmHeroes.CloseMenu();

    }

    /// <summary>
    /// Static, so it is shared by every instance; SetupHeroDeals reloads it from PlayerPrefs on
    /// each call.
    /// </summary>
    private static bool dailyHeroResetAnimPlayed = false;
    /*---------------------------------------------------------------------
* ::Button Functions
*-----------------------------------------------------------------*/
    public void ButtonTabClicked(int category)
    {
        // Ignored during the hero lock or when the tab is already current. The button's int is
        // cast directly to StoreCategory.
        if ((dailyHeroAnimMenuLockTime > 0) || currentTab == category)
            return;
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.TABSWITCH);
        SetMenuState( (StoreCategory)category );
    }

    public void ButtonKeyInfo()
    {
        if (isTutorial)
            return;

        if (dailyHeroAnimMenuLockTime > 0)
            return;
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

        CloseSubmenus();
        // Closes the other submenus first, then lists possible summons for whichever entry the
        // confirm menu last held.
        potentialSummonsMenu.Setup(menuConfirmBuy.selectedStoreObj);
    }
}
