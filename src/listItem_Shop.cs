/*
 * Drives one row of the shop list. Setup fills the labels, banners, cost and artwork from a store
 * entry. An entry with an IAPID is redirected to its Android in-app product, whose store price
 * replaces the in-game cost. Update counts down the time-limit banner each frame. Button_buy
 * either starts a platform purchase for currency entries, opens the pack preview for real-money
 * packs, or hands the row to the selection callback. Purchase results come back through
 * IAPCompleteLocal and IAPFailureLocal, which forward to static handlers that show rewards and
 * report analytics, while enabled rows listen for currency updates to recolour the cost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VALBEVIK;
using UnityEngine.Purchasing;
using DB;

public class listItem_Shop : MonoBehaviour
{
	/// <summary>
	/// Store entry this row shows. Setup assigns it, and the buy, purchase-result and affordability
	/// paths read it.
	/// </summary>
	public StoreDB.StoreObj m_StoreObj;
	public StoreDB.IAPIOS m_IAPObj;
	public StoreDB.IAPAndroid m_IAPAndroid;
	/// <summary>
	/// Signature of the callback that hands the row back to its owner when Button_buy neither
	/// starts a purchase nor opens a preview.
	/// </summary>
	public delegate void itemSelected(listItem_Shop shopListItem);
	[SerializeField]
	Text txtName = default(Text);
	[SerializeField]
	Text txtDesc = default(Text);
	[SerializeField]
	Text txtQuantity = default(Text);
	[SerializeField]
	Text txtCost = default(Text);
	[SerializeField]
	Text txtDescBanner = default(Text);
	[SerializeField]
	Text txtLimitBanner = default(Text);
	[SerializeField]
	Text txtTimeBanner = default(Text);
	[SerializeField]
	GameObject descBanner = default(GameObject);
	[SerializeField]
	GameObject timeBanner = default(GameObject);
	[SerializeField]
	GameObject limitBanner = default(GameObject);
	[SerializeField]
	SpriteSwapper spriteCurrencyType = default(SpriteSwapper);
	[SerializeField]
	SpriteSwapper itemAvatar = default(SpriteSwapper);

	ServerCallHandler m_callbackHold;
	itemSelected myCallBack;
	/// <summary>
	/// Pair of currency type (Key) and amount (Value) from StoreDB.GetStoreItemCost. The Key is
	/// compared with the soft and hard currency constants to pick both the icon and the resource
	/// that UserCanAfford checks.
	/// </summary>
	KeyValuePair<int, int> buyCost = new KeyValuePair<int, int>(0, 0);
	/// <summary>
	/// Seconds left on a timed offer. Update counts it down and only refreshes the banner while it
	/// is above zero.
	/// </summary>
	float limitTime;
	/// <summary>
	/// While true, Button_buy ignores presses. Both purchase callbacks reset it to false.
	/// </summary>
	bool waitingForResponse = false;

	/// <summary>
	/// Set by Setup. Button_buy does nothing while it is true.
	/// </summary>
	private bool tutorialLocked;

	/// <summary>
	/// Must run before the row is used, since it stores the entry and callback that Button_buy
	/// relies on. tutorialLocked defaults to false.
	/// </summary>
	public void Setup(StoreDB.StoreObj so, bool useFrontImage, itemSelected aCall, bool tutorialLocked = false)
	{
		this.tutorialLocked = tutorialLocked;

		m_StoreObj = so;

		if(txtName != null && so.localizedDisplayName != null)
			txtName.text = so.localizedDisplayName.ToUpper();	
		
		if(txtDesc != null && so.localizedDescription != null)
			txtDesc.text = so.localizedDescription;

        // Quantity is written only for a positive count, e.g. descQuantity 500 gives "x" plus the
        // formatted 500. Otherwise the label keeps whatever text it had.
        if (txtQuantity != null && so.descQuantity > 0)
            txtQuantity.text = "x" + StoreUtility.FormatStoreCostString(so.descQuantity.ToString());

		// All three banners are cleared and hidden first, so a reused row cannot keep banners from
		// an earlier entry. Each is then shown again only if this entry needs it.
		txtDescBanner.text = string.Empty;
		descBanner.SetActive(false);
		txtLimitBanner.text = string.Empty;
		limitBanner.SetActive(false);
		txtTimeBanner.text = string.Empty;
		timeBanner.SetActive(false);
		if(!string.IsNullOrEmpty(so.localizedBannerText))
		{
			descBanner.SetActive(true);
			txtDescBanner.text =  so.localizedBannerText;
		}

		// The entry's limitTime is a timestamp and is converted to seconds remaining. The time
		// banner stays without text until Update writes the countdown on the next frame.
		if(so.limitTime > 0)
		{
			limitTime = DBTimeHelper.SecondsUntilTimestamp(so.limitTime);
			timeBanner.SetActive(true);
		}

		if(so.limit > 0)
		{
			limitBanner.SetActive(true);
			txtLimitBanner.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Shop_Limit + " " + so.limit;
		}

		// The in-game cost is written even for IAP entries. SetupIAPAndroid overwrites the price
		// text only when store metadata is available.
		buyCost = StoreDB.GetStoreItemCost(so.craftingID);
		txtCost.text = StoreUtility.FormatStoreCostString(buyCost.Value.ToString());

		myCallBack = aCall;
		// A nonzero IAPID marks a real-money product. The currency icon is hidden, and the Android
		// IAP record and its store metadata drive the row.
		if (so.IAPID != 0)
		{
			spriteCurrencyType.gameObject.SetActive(false);

			var androidIAP = StoreDB.GetAndroidIAP(so.IAPID);

			if (androidIAP != null)

			{
				// Finds the IAPPurchaser in the scene and asks it for the product's metadata,
				// which supplies the localized price.
				SetupIAPAndroid(androidIAP, GameObject.FindObjectOfType<IAPPurchaser>().GetProductMetadata(androidIAP.productID));
			}

			else
				Debug.LogError("[listItem_Shop.cs] no android IAP found for IAPID: " + so.IAPID);
		}

		else
		{
			// Crowns icon for hard currency; every other currency type shows the coin icon.
			if (buyCost.Key == CurrencyManager.HARD_CURRENCY_TYPE)

			{
				spriteCurrencyType.SetSprite(ResourcePaths.PATH_ITEM_AND_CURRENCY + "UI_Eco_Crowns", false);
			}

			else

			{
				spriteCurrencyType.SetSprite(ResourcePaths.PATH_ITEM_AND_CURRENCY + "UI_Eco_Coin", false);
			}

			if (buyCost.Key == CurrencyManager.HARD_CURRENCY_TYPE)

			{
				spriteCurrencyType.SetSprite(ResourcePaths.PATH_ITEM_AND_CURRENCY + "UI_Eco_Crowns", false);
			}

			else

			{
				spriteCurrencyType.SetSprite(ResourcePaths.PATH_ITEM_AND_CURRENCY + "UI_Eco_Coin", false);
			}
		}

		// The front image is used only when the caller asks for it and the entry has one.
		// Otherwise the regular image is used, and with neither the avatar is left unchanged.
		if (useFrontImage && !string.IsNullOrEmpty(so.frontImage))
			itemAvatar.SetSprite(ResourcePaths.PATH_SHOP_ITEM_AVATARS + so.frontImage, true);
		else if (!string.IsNullOrEmpty(so.image))
			itemAvatar.SetSprite(ResourcePaths.PATH_SHOP_ITEM_AVATARS + so.image, true);

		// Runs the affordability colouring once, so the cost colour is right before any currency
		// event arrives.
		CurrencyChanged(0, 0, string.Empty);
	}

	/// <summary>
	/// True only when an IAP record is attached and carries a positive IAPID. The Android record is
	/// checked before the iOS one.
	/// </summary>
	public bool IsIAPItem()
    {
		if(m_IAPAndroid != null || m_IAPObj != null) 
		{
			if(m_IAPAndroid != null && m_IAPAndroid.IAPID > 0)
				return true;
			
			if(m_IAPObj != null && m_IAPObj.IAPID > 0)
				return true;   
		}

		return false;
	}

	/// <summary>
	/// Same steps as SetupIAPAndroid for an iOS record. The price text comes from the metadata when
	/// it is present, and the artwork is the fixed crown-heap image.
	/// </summary>
	void SetupIOSIAP(StoreDB.IAPIOS iosiap, ProductMetadata metadata)
	{
		m_IAPObj = iosiap;
		txtQuantity.text = string.Empty;

		if(txtName != null && m_IAPObj.displayName != null)
			txtName.text = m_IAPObj.localizedDisplayName;
		
		if(txtDesc != null && m_IAPObj.desc != null)
			txtDesc.text = m_IAPObj.localizedDesc;
	
		if(txtQuantity != null & m_IAPObj.descQuantity > 0)
			txtQuantity.text = "x" + m_IAPObj.descQuantity;
        
		spriteCurrencyType.gameObject.SetActive(false);

		if(metadata != null)
			txtCost.text = metadata.localizedPriceString;


		itemAvatar.SetSprite(ResourcePaths.PATH_SHOP_ITEM_AVATARS + "Shop_CrownHeap", true);

		CurrencyChanged(0, 0, string.Empty);
	}

	/// <summary>
	/// Replaces the name, description, quantity and price that Setup wrote with the Android
	/// product's data. When metadata is null, the in-game cost text written by Setup remains.
	/// </summary>
	void SetupIAPAndroid(StoreDB.IAPAndroid androidIAP, ProductMetadata metadata)
	{
		m_IAPAndroid = androidIAP;

		txtQuantity.text = string.Empty;

		if(txtName != null && m_IAPAndroid.displayName != null)
			txtName.text = m_IAPAndroid.localizedDisplayName;
		
		if(txtDesc != null && m_IAPAndroid.desc != null)
			txtDesc.text = m_IAPAndroid.desc;
	
		if(txtQuantity != null & m_IAPAndroid.descQuantity > 0)
			txtQuantity.text = "x" + m_IAPAndroid.descQuantity;

		spriteCurrencyType.gameObject.SetActive(false);

		if(metadata != null)
			txtCost.text = metadata.localizedPriceString;
		
		itemAvatar.SetSprite(ResourcePaths.PATH_SHOP_ITEM_AVATARS + "Shop_CrownHeap", true);

		CurrencyChanged(0, 0, string.Empty);
	}

	/// <summary>
	/// Counts the offer timer down by frame time. The value is truncated to whole seconds for
	/// display, e.g. 90.7 is shown as 90 seconds in day/hour/min/sec letter format. Once it reaches
	/// zero or below, the last-chance text replaces the time and further updates stop.
	/// </summary>
	void Update()
	{
		if(limitTime > 0 )
		{
			limitTime -= Time.deltaTime; 
			string timeString = TimeStringConverter.SecToString((int)limitTime, TimeStringConverter.timeFormat.dayHourMinSec_Letters);         
			txtTimeBanner.text = timeString;

			if(limitTime <= 0)
			{
				txtTimeBanner.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Shop_LastChance;
			}
		}
	}
		
	/// <summary>
	/// Soft currency is checked against coins and hard currency against gold. Any other currency
	/// type counts as affordable. popupOnFalse is passed straight through to UserHasResources.
	/// </summary>
	public bool UserCanAfford(bool popupOnFalse = false)
    {
		if (buyCost.Key == CurrencyManager.SOFT_CURRENCY_TYPE && !BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, buyCost.Value, popupOnFalse))
			return false;
		
		else if(buyCost.Key == CurrencyManager.HARD_CURRENCY_TYPE && !BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.gold, buyCost.Value, popupOnFalse))
			return false;
		
		return true;
	}

	public StoreDB.StoreObj GetStoreObj()
	{
		return m_StoreObj;
	}
	
	public void Button_buy()
	{		
        // Ignored while a purchase result is pending or while the row is tutorial-locked.
        if (waitingForResponse || tutorialLocked)
            return;

		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

		// On the currency tab, a row with an Android product ID starts a consumable purchase whose
		// results go to the local callbacks. Without a product ID, the owner's callback handles
		// the row.
		if (m_StoreObj.tabID == (int)menu_Shop.StoreCategory.currencies)
		{
			if (m_IAPAndroid != null && !string.IsNullOrEmpty(m_IAPAndroid.productID))
			{
				GameObject.FindObjectOfType<IAPPurchaser>().BuyConsumable(m_IAPAndroid.productID, IAPCompleteLocal, IAPFailureLocal);
			}
			else if (myCallBack != null)
			{
				myCallBack(this);
			}
		}

		else
		{	
			// On other tabs the crafting output is flattened. Any reward with a chance below 1
			// marks the pack as random, which skips the pack preview and goes to the callback.
			var itemReqList = CraftingDB.FlattenCraftQC(m_StoreObj.craftingID);
			
			var isReqRandom = false;

			if (itemReqList != null && itemReqList.Count > 0)
			{
				foreach (var itemReq in itemReqList)
				{
					if (itemReq.chance < 1)
					{
						Debug.Log("SKIPPING!");
						
                        isReqRandom = true;

						break;
					}
				}
			}

			// The else below belongs only to the Android check. The callback therefore runs
			// whenever the Android preview is not opened, including right after the iOS preview
			// was.
			if (m_IAPObj != null && !string.IsNullOrEmpty(m_IAPObj.productID) && !isReqRandom)
			{
				GameObject.FindObjectOfType<menu_Shop>().menuShopPackPreview.Setup(m_StoreObj, 0, m_IAPObj, null);
			} 
			if (m_IAPAndroid != null && !string.IsNullOrEmpty(m_IAPAndroid.productID) && !isReqRandom)
            {
                GameObject.FindObjectOfType<menu_Shop>().menuShopPackPreview.Setup(m_StoreObj, 0, null, m_IAPAndroid);
            }
            else if (myCallBack != null)
            {
                myCallBack(this);
            }
		}
	}

	/// <summary>
	/// Clears the waiting flag and forwards to the static handler with this row's store entry.
	/// </summary>
	void IAPCompleteLocal(UnityEngine.Purchasing.Product product, ServerObjects.ServerObj_Response resp)
	{
		waitingForResponse = false;
		
		IAPComplete(product, m_StoreObj, resp);
	}
	
	/// <summary>
	/// Prefers the Android product's display name when one exists. It reports the purchase to
	/// analytics with the product's price, ISO currency code, transaction ID and the dev reference
	/// price for the entry's IAPID.
	/// </summary>
	public static void IAPComplete(UnityEngine.Purchasing.Product product, StoreDB.StoreObj storeObj, ServerObjects.ServerObj_Response resp)
    {
        var m_storeObj = storeObj;

        var itemName = m_storeObj.localizedName;

        var iapDevValue = StoreDB.getDevReferencePrice(m_storeObj.IAPID);

        var androidIAP = StoreDB.GetAndroidIAP(m_storeObj.IAPID);

        if (androidIAP != null)
            itemName = androidIAP.localizedDisplayName;

        menu_Shop menu_Shop = null;

        menu_Shop = VillageManager.Instance.GetMenu<menu_Shop>(VillageManager.MenuType.Menu_Shop);

        // The reward sequence and the switch to the packs tab happen only when the shop menu
        // exists and is showing a tab other than currencies.
        if (menu_Shop != null && menu_Shop.CurrentMenuState != menu_Shop.StoreCategory.currencies)
        {
            VillageManager.Instance.OpenMenuAsync<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, delegate (RewardSequenceScreen menu)
            {
                menu.Setup(resp, RewardSequenceScreen.Skintype.Treasure);
            });

            menu_Shop.Setup(menu_Shop.StoreCategory.packs, false);
        }

        Singleton<AnalyticsManager>.Instance.PurchaseMade(itemName, product.definition.id, m_storeObj.descQuantity, (double)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.transactionID, "currencies", iapDevValue);
    }

	void IAPFailureLocal(UnityEngine.Purchasing.Product product, string productId,string error)
	{
		waitingForResponse = false;
		
		IAPFailure(product, productId, error, m_StoreObj);
	}
	
	/// <summary>
	/// product may be null. In that case the currency code and transaction ID are reported as empty
	/// and the price as 0. The name follows the same Android-first rule as IAPComplete.
	/// </summary>
	public static void IAPFailure(UnityEngine.Purchasing.Product product, string productId, string error, StoreDB.StoreObj storeObj)
	{
		string itemName = storeObj.localizedName;
		var androidIAP = StoreDB.GetAndroidIAP(storeObj.IAPID);

		if(androidIAP != null)
			itemName = androidIAP.localizedDisplayName;

		string currencyCode = string.Empty;
		string transactionId = string.Empty;
		double localizedPrice = 0;
		if(product != null)
		{
			currencyCode = product.metadata.isoCurrencyCode;
			transactionId = product.transactionID;
			localizedPrice = (double)product.metadata.localizedPrice;
		}

		Singleton<AnalyticsManager>.Instance.PurchaseFailed(itemName, productId, storeObj.descQuantity, localizedPrice, currencyCode, transactionId, "currencies");
	}
	
	/// <summary>
	/// Handler for CurrencyManager.OnCurrencyUpdate. The change amounts and source are ignored, and
	/// the colour is recomputed from current balances. Returns early if Setup has not yet assigned
	/// an entry.
	/// </summary>
	void CurrencyChanged(long crownChange, long coinChange, string source)
    {
        if(m_StoreObj == null)
            return;

		if (!UserCanAfford())
			txtCost.color = ColorConstants.outOfResources;
        else
			txtCost.color = Color.white;
	}

	/// <summary>
	/// Applies only the out-of-resources colour when the cost is unaffordable. An affordable cost
	/// keeps its current colour.
	/// </summary>
	public void CurrencyUpdated()
	{
		if (!UserCanAfford())
			txtCost.color = ColorConstants.outOfResources;

		
	}
		
	/// <summary>
	/// The subscription follows enable and disable, so inactive rows receive no currency events.
	/// </summary>
	void OnEnable()
	{
		CurrencyManager.OnCurrencyUpdate += CurrencyChanged;
	}

	void OnDisable()
	{
		CurrencyManager.OnCurrencyUpdate -= CurrencyChanged;
	}



}
