/*
 * Confirmation dialog for one store entry. Setup fills in the name, description, image and price,
 * and the buy button either starts a real-money purchase or asks menu_Shop to send the currency
 * purchase. After a successful purchase menu_Shop calls ItemBought, which picks a sound and runs
 * DoRewardSequence to show rewards, fade the item image and fly currency or stamina sprites to
 * anchors on the shop. CheckAffordableState colours the price and re-enables the buy button; it
 * runs on setup, after rewards, and on each currency update while the dialog is enabled.
 */
using System.Collections;
using System.Collections.Generic; 
using DG.Tweening;
using VALBEVIK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using DB;


public class menu_ShopBuyConfirm : GameMenu
{

    /// <summary>
    /// Public because menu_Shop.ButtonKeyInfo reads it to choose which summons to show.
    /// </summary>
    public StoreDB.StoreObj selectedStoreObj;
    [SerializeField] private SpriteSwapper currencyIcon;

    [SerializeField] private SpriteSwapper itemAvatar;

    [SerializeField] 
    private Text m_TxtName = null;

    [SerializeField] 
    private Text m_TxtDesc = null;

    [SerializeField] 
    private Text m_TxtCost = null;

    [SerializeField] 
    private Button m_ButtKeyInfo = null;

    [SerializeField] 
    private Button m_ButtonBuy = null;

    [SerializeField] 
    private Button m_ButtonClose1 = null; 
    
    [SerializeField] 
    private Button m_ButtonClose2 = null; 

    private menu_Shop shopParent;

    [SerializeField]
    Spine.Unity.SkeletonGraphic rewardAnim = null;

    public bool tutorialButtonPressed = false;

    /// <summary>
    /// Filled in by Setup from the cost lookup and reused by CheckAffordableState and ButtonOk.
    /// </summary>
    private int m_Cost;
    private int m_CostType;

    private bool m_affordable;



    public void Setup(StoreDB.StoreObj aStoreObj, menu_Shop myParent)
    {
        rewardAnim.gameObject.SetActive(false);
        ZoopAnimation.StartZoop(gameObject, true, null);
        shopParent = myParent;
        selectedStoreObj = aStoreObj;
        // The cost is looked up by the entry's craftingID: Key is the currency type and Value the
        // amount.
        KeyValuePair<int, int> cost = DB.StoreDB.GetStoreItemCost(aStoreObj.craftingID);

        m_TxtName.text = selectedStoreObj.localizedDisplayName;
        m_TxtDesc.text = selectedStoreObj.localizedDescription;
        if (!string.IsNullOrEmpty(selectedStoreObj.image))
        {
            itemAvatar.SetSprite(ResourcePaths.PATH_SHOP_ITEM_AVATARS + selectedStoreObj.image, true);
        }

        m_Cost = cost.Value;
        m_CostType = cost.Key;

        // Real-money entries show the store's localized price string and hide the currency icon.
        if (aStoreObj.IAPID > 0)
        {
            m_TxtCost.text = FindObjectOfType<IAPPurchaser>().GetProductMetadata(DB.StoreDB.GetAndroidIAP(aStoreObj.ID).productID).localizedPriceString;
            currencyIcon.gameObject.SetActive(false);
        }
        else
        {
            currencyIcon.gameObject.SetActive(true);
            // Soft currency shows the coin icon; any other currency type shows the crowns icon.
            if (cost.Key == CurrencyManager.SOFT_CURRENCY_TYPE)
            {
                currencyIcon.SetSprite(ResourcePaths.PATH_ITEM_AND_CURRENCY + "UI_Eco_Coin", false);
            }
            else
            {
                currencyIcon.SetSprite(ResourcePaths.PATH_ITEM_AND_CURRENCY + "UI_Eco_Crowns", false);
            }
            m_TxtCost.text = "" + m_Cost;
        }

        this.gameObject.SetActive(true);
        
        
        // The key info button appears only for entries in the keys tab.
        if (aStoreObj.tabID == (int)menu_Shop.StoreCategory.keys)
        {
            m_ButtKeyInfo.gameObject.SetActive(true);
        }
        else
        {
            m_ButtKeyInfo.gameObject.SetActive(false);
        }
        CheckAffordableState();
    }

    private void CheckAffordableState()
    {
        // Real-money entries always count as affordable; others check the balance with the last
        // flag false. The buy button is re-enabled either way, and only the price colour shows
        // affordability.
        m_affordable = selectedStoreObj.IAPID > 0 || BlitzHelper.currentUser.UserHasResources(m_CostType, m_Cost, false);

        if (m_ButtonBuy != null)
        {
            m_ButtonBuy.interactable = true;
        }

        if (m_TxtCost != null)
        {
            m_TxtCost.color = m_affordable ? Color.white : ColorConstants.outOfResources;
        }
    }

    public void ItemBought(DB.StoreDB.StoreObj boughtItem, ServerObjects.ServerObj_Response servResponse, menu_Shop myParent)
    {
        rewardAnim.gameObject.SetActive(false);
        string soundToPlay = "ui_shop_newitems_generic";
        // Keys or items select the key sound, but any added hard or soft currency overrides it
        // with the crowns sound.
        if (servResponse.keysAdded != null || servResponse.itemsAdded != null)
        {
            soundToPlay = "ui_shop_newitems_key";
        }
        if (servResponse.curAdded != null)
        {
            for (int i = 0; i < servResponse.curAdded.Length; i++)
            {
                if (servResponse.curAdded[i].currencyType == CurrencyManager.HARD_CURRENCY_TYPE
                    || servResponse.curAdded[i].currencyType == CurrencyManager.SOFT_CURRENCY_TYPE)
                {
                    // this covers both money items, and coin items:
                    soundToPlay = "ui_shop_newitems_crowns";
                }
            }
        }

        Singleton<AudioManager>.Instance.PlaySoundAndForget(soundToPlay);


        StartCoroutine(DoRewardSequence(servResponse));
    }

    private IEnumerator DoRewardSequence(ServerObjects.ServerObj_Response servResponse)
    {
        // Disabled for the whole sequence; CheckAffordableState at the end turns it back on.
        m_ButtonBuy.interactable = false;
        var menu = VillageManager.Instance.GetMenu<menu_Shop>(VillageManager.MenuType.Menu_Shop);
        // Outside the currencies tab the full reward screen opens asynchronously and rechecks
        // affordability when it finishes. On the currencies tab only a 0.1 s pause comes before
        // the local animation.
        if (menu != null && menu.CurrentMenuState != menu_Shop.StoreCategory.currencies)
        {
            VillageManager.Instance.OpenMenuAsync<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, (menu_) =>
            {
                menu_.Setup(servResponse, RewardSequenceScreen.Skintype.Treasure, () => { CheckAffordableState(); });
            });
        }
        else
        {
            yield return new WaitForSeconds(0.1f);
        }

        rewardAnim.gameObject.SetActive(true);
        rewardAnim.AnimationState.SetAnimation(0, "In", false);

        // The avatar fades out over 0.15 s, sprites fly once it is hidden, and it fades back in
        // 0.8 s later.
        itemAvatar.myImg.DOColor(new Color(1,1,1,0), 0.15f);
        yield return new WaitForSeconds(0.15f);
        CreateFlyingSprites(servResponse);
        yield return new WaitForSeconds(0.8f);

        itemAvatar.myImg.DOColor(new Color(1,1,1,1), 0.15f);
        CheckAffordableState();

    }
    private void CreateFlyingSprites(ServerObjects.ServerObj_Response servResponse)
    {
        if (servResponse.curAdded != null)
        {
            for (int i = 0; i < servResponse.curAdded.Length; i++)
            {
                // One sprite per 30 units, clamped to between 5 and 20. For example, 300 coins
                // give 10, 60 give 5 (raised from 2), and 1000 give 20.
                float flySpriteCount = Mathf.Clamp((servResponse.curAdded[i].amount) / 30f, 5f, 20f);
                if (servResponse.curAdded[i].currencyType == CurrencyManager.SOFT_CURRENCY_TYPE)
                {
                    SpriteFlyer.CreateFlyingCurrencySprite(SpriteFlyer.FlyerAnimType.BurstAndFlyToPoint, gameObject.transform.parent.transform, shopParent.flySpriteAnchorCoin, Mathf.RoundToInt(flySpriteCount), servResponse.curAdded[i].currencyType);
                }
                if (servResponse.curAdded[i].currencyType == CurrencyManager.HARD_CURRENCY_TYPE)
                {
                    SpriteFlyer.CreateFlyingCurrencySprite(SpriteFlyer.FlyerAnimType.BurstAndFlyToPoint, gameObject.transform.parent.transform, shopParent.flySpriteAnchorCrown, Mathf.RoundToInt(flySpriteCount), servResponse.curAdded[i].currencyType);
                }
            }
        }
        else if (servResponse.stamina >= 0)
        {
            SpriteFlyer.CreateStaminaFlyingSprite(SpriteFlyer.FlyerAnimType.BurstAndFlyToPoint, gameObject.transform.parent.transform, shopParent.flySpriteAnchorStamina, 5);
        }
        else if (servResponse.quickLootStamina > 0)
        {
            SpriteFlyer.CreateQuickLootStaminaFlyingSprite(SpriteFlyer.FlyerAnimType.BurstAndFlyToPoint, gameObject.transform.parent.transform, VillageManager.Instance.m_TargetQuickLoot.GetComponent<RectTransform>(), 5);
        }
    }
    public void ButtonOk()
    {
        // Currency entries must pass the balance check with the flag true before anything is sent.
        if (selectedStoreObj.IAPID <= 0)
        {
            if (!BlitzHelper.currentUser.UserHasResources(m_CostType, m_Cost, true))
            {
                return;
            }
        }

        tutorialButtonPressed = true;

        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        // Nothing is sent while the shop still waits for a previous response.
        if (shopParent.IsWaitingForServer == false)
        {
            if (selectedStoreObj.IAPID > 0)
            {
                BuyIAP();
            }
            else
            {
                shopParent.BuyItemConfirmed(selectedStoreObj);
            }
        }

    }

    void BuyIAP()
    {
        // Stays disabled until one of the two purchase callbacks re-enables it.
        m_ButtonBuy.interactable = false;
        FindObjectOfType<IAPPurchaser>().BuyConsumable(DB.StoreDB.GetAndroidIAP(selectedStoreObj.ID).productID, IAPCompleteLocal, IAPFailureLocal);
    }

    void IAPCompleteLocal(UnityEngine.Purchasing.Product product, ServerObjects.ServerObj_Response resp)
    {
        m_ButtonBuy.interactable = true;

        listItem_Shop.IAPComplete(product, selectedStoreObj, resp);

    }

    void IAPFailureLocal(UnityEngine.Purchasing.Product product, string productId, string error)
    {
        m_ButtonBuy.interactable = true;
        Debug.LogWarning("[menu_ShopBuyConfirm] IAP failure: cancelled");
        listItem_Shop.IAPFailure(product, productId, error, selectedStoreObj);
    }

    public override void CloseMenu()
    {

        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.BACK);
        ZoopAnimation.StartZoop(gameObject, false, null);
    }

    public void SetupTutorialState()
    {
        if (m_ButtonClose1 != null)
        {
            m_ButtonClose1.interactable = false;
            m_ButtonClose2.interactable = false;

            // In the tutorial both close buttons and outside taps are disabled, so the dialog can
            // only be left by buying; this applies only when the first close button is assigned.
            closeOnOutsideTap = false;

        }
    }


    private void CurrencyChanged(long crownChange, long coinChange, string source)
    {
        CheckAffordableState();
    }

    protected override void OnEnable()
    {
        // Subscribed only while enabled, so the price colour tracks balance changes while the
        // dialog is visible and a disabled dialog gets no updates.
        CurrencyManager.OnCurrencyUpdate += this.CurrencyChanged;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        CurrencyManager.OnCurrencyUpdate -= this.CurrencyChanged;
        base.OnDisable();
    }


}
