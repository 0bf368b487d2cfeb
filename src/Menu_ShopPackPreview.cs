/*
 * Preview popup for a store pack sold as a real-money in-app purchase. Setup lists the pack's
 * crafting contents as item tiles split over two rows, and swaps the static icon for a hero
 * preview window when the pack holds a hero. It also starts the sale countdown and shows the
 * localized store price of the Android product. Button_Buy starts a consumable purchase through
 * IAPPurchaser and locks the button briefly; the completion and failure callbacks go to
 * listItem_Shop's static handlers. PurchaseResponse then shows the rewards, refreshes the shop's
 * packs page and closes. Update drives the countdown and the button re-lock timer.
 */
using System.Collections.Generic;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;
using DB;
using I2.Loc;
using VALBEVIK;
using UnityEngine.Purchasing;
using System;


public class menu_ShopPackPreview : GameMenu
{
	// colors
	const string timeLeftColor = "EF6C6CFF";

	[SerializeField] Text m_TxtItemName;
	[SerializeField] Text m_TxtTimeLeft;
	[SerializeField] GameObject m_BoxTextTimeLeft;
	[SerializeField] Text m_TxtCost;
	[SerializeField] Text m_TxtBonusValue;
	[SerializeField] GameObject m_BonusValueContainer;
	[SerializeField] Button m_ButtBuy;
	[SerializeField] HorizontalLayoutGroup layoutGroupTop;
	[SerializeField] HorizontalLayoutGroup layoutGroupBottom;
	[SerializeField] SpriteSwapper m_ItemIcon;

	/// <summary>
	/// Seconds left in the sale, counted down in Update.
	/// </summary>
	float			m_TimeLeft;
	/// <summary>
	/// Keeps Update from touching the countdown before Setup has finished.
	/// </summary>
	bool 			m_SetupDone = false;
	/// <summary>
	/// BuyIAP uses this iOS product when set, else the Android one; Setup only overwrites either
	/// when given a non-null value, so an earlier Setup's product stays otherwise.
	/// </summary>
	DB.StoreDB.IAPIOS 		m_IAPObj;
	DB.StoreDB.IAPAndroid		m_IAPAndroid;
	DB.StoreDB.StoreObj	m_SelectedStoreObj;
	/// <summary>
	/// Seconds until the buy button unlocks again after a tap; 0 means no lock is pending.
	/// </summary>
	float			buyButtonRelockTimer = 0;

	/// <summary>
	/// Captured on the first Setup and restored for packs of more than four items; Vector2.zero
	/// serves as the not-captured-yet marker.
	/// </summary>
	Vector2 layoutGroupTopStartAnchorPos = Vector2.zero;
	Vector3 layoutGroupTopStartLocalPos = Vector2.zero;

	public void Setup(DB.StoreEvent storeEvent)
	{
		// Store-event overload: the time left is truncated to whole seconds and no iOS product is
		// passed.
		Setup(DB.StoreDB.GetStoreItem(storeEvent.storeItemID), (int)storeEvent.schedule.timeRemaining.TotalSeconds, null, DB.StoreDB.GetAndroidIAP(storeEvent.IAPID));
	}

	public void Setup(DB.StoreDB.StoreObj storeObj, int timeLeft, DB.StoreDB.IAPIOS IAPObj = null, DB.StoreDB.IAPAndroid IAPAndroid = null)
	{
		gameObject.SetActive(true);
		m_ButtBuy.interactable = true;
		if (layoutGroupTopStartAnchorPos == Vector2.zero) 
		{
            var rect = layoutGroupTop.GetComponent<RectTransform >();
            layoutGroupTopStartAnchorPos = rect.anchoredPosition;
            layoutGroupTopStartLocalPos = rect.localPosition;
		}

		if (IAPObj != null) {
			m_IAPObj = IAPObj;
		}
		if (IAPAndroid != null) 
		{
			m_IAPAndroid = IAPAndroid;
		}
		
		m_TxtItemName.text = storeObj.localizedDisplayName.ToUpper();
		m_SelectedStoreObj = storeObj;
		m_ItemIcon.SetSprite(ResourcePaths.PATH_SHOP_ITEM_AVATARS + storeObj.image);

		if (!string.IsNullOrEmpty(storeObj.localizedBannerText)) {
			m_BonusValueContainer.SetActive (true);
			m_TxtBonusValue.text = storeObj.localizedBannerText;
		} else {
			m_BonusValueContainer.SetActive (false);
		}

		int findClassID = 0;
		List<DB.CraftingDB.QuantityChanceItem> itemsAndQ = DB.CraftingDB.FlattenCraftQC (storeObj.craftingID);
		if (itemsAndQ != null && itemsAndQ.Count > 0) {

			string packLog = "menu_ShopPackPreview.Setup: Pack contents:";

			int itemDisplayCount = 0;
			// First pass only counts displayable items (quantity above 0, not CookingINIT) so the
			// row split below knows the total; it also builds the contents log.
			foreach (DB.CraftingDB.QuantityChanceItem item in itemsAndQ) {
				packLog += "\n" + item.item.name + "(" + item.item.ID + ")";

				// Calc how many will be obtained.
				int qty = (item.item.category == (int)global::ItemCategory.Currency) ? DB.ItemDB.CurrencyAmount (item.item.ID) : item.maxQuantity;

				if (qty <= 0)
					continue;

				if (item.item.category == (int)global::ItemCategory.CookingINIT)
					continue;
				
				itemDisplayCount++;
			}

			Debug.Log (packLog);

			// Clear UI
			foreach (Transform child in layoutGroupTop.transform) {
				GameObject.Destroy(child.gameObject);
			}
			foreach (Transform child in layoutGroupBottom.transform) {
				GameObject.Destroy(child.gameObject);
			}

			// Display each item that comes in this crafting

			int displayedItemCount = 0;
			foreach (DB.CraftingDB.QuantityChanceItem item in itemsAndQ) {
				// Calc how many will be obtained.
				int qty = (item.item.category == (int)global::ItemCategory.Currency) ? DB.ItemDB.CurrencyAmount (item.item.ID) : item.maxQuantity;

				if (qty <= 0)
					continue;

				if (item.item.category == (int)global::ItemCategory.CookingINIT)
					continue;
				
				// The first hero acquisition item sets the hero to preview, using val1 of its
				// first attribute as the class ID; later hero items don't change it.
				if (findClassID == 0 && (item.item.category == (int)global::ItemCategory.HeroAcquisition))
				{
					List<ItemAttribute> attrs = DB.ItemDB.GetItemAttributes(item.item.ID);
					if (attrs != null)
						findClassID = attrs[0].val1;
				}
					
				displayedItemCount++;

				// Hero items are created with quantity 0; all others pass their quantity.
				RectTransform itemContainer = listItem_SpecialOfferItem.InstantiateAsItem (DB.ItemDB.GetItem(item.item.ID), item.item.category == (int)global::ItemCategory.HeroAcquisition ? 0 : qty).GetComponent<RectTransform>();
				// The first three tiles go to the top row and the rest to the bottom, except that
				// exactly four items all stay on top; e.g. 5 items give 3 top and 2 bottom, 4 give
				// 4 top.
				itemContainer.SetParent((displayedItemCount <= 3 || itemDisplayCount == 4) ? layoutGroupTop.transform : layoutGroupBottom.transform);
				itemContainer.transform.localScale = Vector3.one;
				itemContainer.transform.localEulerAngles = Vector3.zero;
				itemContainer.transform.localPosition = Vector3.zero;
			}

			var rectTop = layoutGroupTop.GetComponent<RectTransform>();
            // With four or fewer items there is one row, so the top row is moved to y -2;
            // otherwise its captured start position is restored.
            if (itemDisplayCount <= 4)
            {
                rectTop.anchoredPosition = new Vector2(rectTop.anchoredPosition.x, -2);
                rectTop.localPosition = new Vector3(rectTop.localPosition.x, -2, rectTop.localPosition.z);
            }
            else
            {
                rectTop.anchoredPosition = layoutGroupTopStartAnchorPos;
                rectTop.localPosition = layoutGroupTopStartLocalPos;
            }
        }
			
		// The hero window belongs to VillageManager and is shown only when a hero class was found,
		// in place of the static item icon.
		VillageManager.Instance.m_ShopPreviewHeroWindow.gameObject.SetActive(findClassID > 0);
		if (findClassID > 0) { 
			Debug.Log ("FoundClassID > 0");
			m_ItemIcon.gameObject.SetActive (false);
			VillageManager.Instance.m_ShopPreviewHeroWindow.LoadHero (GSCharacter.ByClassID(findClassID));
		} else {
			m_ItemIcon.gameObject.SetActive (true);
		}
		
		m_TimeLeft = timeLeft;
		// With no time left, the countdown text is cleared and its box hidden; Update then leaves
		// it alone because m_TimeLeft is not above 0.
		if (m_TimeLeft <= 0)
        {
			m_TxtTimeLeft.text = string.Empty;
			m_BoxTextTimeLeft.SetActive (false);
		}

		// Look up the IAP and retrieve the amount formatted
		IAPPurchaser purchaser = GameObject.FindObjectOfType<IAPPurchaser> ();
		// The price text is the store's localized string for the Android product ID.
		string priceStr = purchaser.GetProductMetadata (IAPAndroid.productID).localizedPriceString;
		m_TxtCost.text = priceStr;

		m_SetupDone = true;
	}

	public void Button_Buy()
	{
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		BuyIAP();
	}

	void BuyIAP()
	{
		// Locks the button for 0.8 seconds; Update unlocks it when the timer runs out, and
		// IAPFailureLocal unlocks it at once.
		m_ButtBuy.interactable = false;
		buyButtonRelockTimer = 0.8f;
		// The iOS product is preferred when both are set.
		if (m_IAPObj != null) {
			GameObject.FindObjectOfType<IAPPurchaser> ().BuyConsumable (m_IAPObj.productID, IAPCompleteLocal, IAPFailureLocal);
		} else if (m_IAPAndroid != null) {
			GameObject.FindObjectOfType<IAPPurchaser> ().BuyConsumable (m_IAPAndroid.productID, IAPCompleteLocal, IAPFailureLocal);
		}
	}

	void IAPCompleteLocal(Product product, ServerObj_Response resp)
	{
		// Forwards the completed purchase, together with the selected store item, to
		// listItem_Shop.
		listItem_Shop.IAPComplete(product, m_SelectedStoreObj, resp);
	}

	void IAPFailureLocal(Product product, string productId, string error)
	{
		Debug.LogWarning("[Menu_ShopPackPreview] IAP failure: cancelled");
		listItem_Shop.IAPFailure(product, productId, error, m_SelectedStoreObj);
		m_ButtBuy.interactable = true;
	}

	public void PurchaseResponse(ServerObj_Response resp)
	{
		// Kept locked while the rewards are shown; the reward callback unlocks it again.
		m_ButtBuy.interactable = false;
		menu_ShowRewards.ShowRewards(resp, (bool b) => {

			if (m_SelectedStoreObj != null)
			{
				// For the two packs whose IDs match StoreDB's current new-buy pack fields, the
				// shop's packs page is set up here as well.
				if(m_SelectedStoreObj.ID == StoreDB.s_CurrentNewBuyPackA || 
				   m_SelectedStoreObj.ID == StoreDB.s_CurrentNewBuyPackB)
				{
					if (FindObjectOfType<menu_Shop>()!=null)
					{
						FindObjectOfType<menu_Shop>().Setup(menu_Shop.StoreCategory.packs, false, true, LocalUser.UserResoureType.none);
					}
				}
			}

			m_ButtBuy.interactable = true;

			// Any open shop is refreshed on its packs page before the preview closes.
			if (FindObjectOfType<menu_Shop> ()!=null)
			{
				FindObjectOfType<menu_Shop> ().Setup (menu_Shop.StoreCategory.packs, false, true, LocalUser.UserResoureType.none);
			}

			CloseMenu ();
		});
	}

	public override void OnMenuClose()
	{
		// The shared hero preview window is hidden on close because Setup may have shown it.
		VillageManager.Instance.m_ShopPreviewHeroWindow.gameObject.SetActive(false);
	}

	void Update()
	{
		// Closes the menu on every frame while the tutorial is running.
		if (IntroTutorialManager.isTutorial) {
			CloseMenu(); // If we are running the tutorial and try to reset the server (cheats) , this will close any shop open so when we come back to the tutorial the menu is not up front.
		}

		if (m_SetupDone && m_TimeLeft > 0)
		{
			m_TimeLeft -= Time.deltaTime;
			// Rebuilt each frame from the truncated seconds, e.g. 3725.6 left is formatted as 3725
			// seconds.
			m_TxtTimeLeft.text = ScriptLocalization.TXT_SCRIPTS_Shop_EndsIn.ToUpper() + " <color=#" + timeLeftColor + "> " + TimeStringConverter.SecToString((int)m_TimeLeft, TimeStringConverter.timeFormat.dayHourMinSec_Letters) + "</color>";
			// Once the countdown crosses zero, the last-chance text replaces it and the countdown
			// stops.
			if (m_TimeLeft <= 0)
			{
				LocUtil.AssignText(m_TxtTimeLeft, ScriptLocalization.TXT_SCRIPTS_Shop_LastChance);
			}
		}
	

		// Counts down the post-tap lock and unlocks the buy button when it expires.
		if (buyButtonRelockTimer > 0)
		{
			buyButtonRelockTimer -= Time.deltaTime;

			if (buyButtonRelockTimer <= 0)
			{
				m_ButtBuy.interactable = true;
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}
}
