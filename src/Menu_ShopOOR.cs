using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Not-enough popup (coins, crowns, kitsune chips or energy) naming the shortfall for what the player
/// picked and offering the currency shop at that resource.
/// </summary>
public class menu_ShopOOR : GameMenu
{
    [SerializeField]
    private Text txtDesc;
    [SerializeField]
    private Text txtHeader;
    [SerializeField]
    private Text TxtButtonLCost;
    [SerializeField]
    private Text TxtButtonR;
    [SerializeField]
    private Text TxtButtonLHeader;
    [SerializeField]
    private Text TxtButtonRHeader;
    [SerializeField]
    private GameObject buttLeft;
    [SerializeField]
    private SpriteSwapper imgButtonLCurrency;
    [SerializeField]
    private SpriteSwapper itemAvatar;

    private menu_Shop shopParent;
    private DB.StoreDB.StoreObj leftButtonStoreItem;
    private LocalUser.UserResoureType shortType;

    public menu_ShopOOR()
    {
    }

    public void Setup(listItem_Shop selectedItem, menu_Shop myParent)
    {
        // Cost key is the currency ID (1 crowns, 2 coins) and value is the price.
        var cost = DB.StoreDB.GetStoreItemCost(selectedItem.m_StoreObj.craftingID);
        shopParent = myParent;
        Setup(cost.Key == CurrencyManager.SOFT_CURRENCY_TYPE ? LocalUser.UserResoureType.coins : LocalUser.UserResoureType.gold, cost.Value, selectedItem.m_StoreObj.image);
    }

    /// <summary>Names the shortfall of a price in coins, crowns, kitsune chips or energy; the image is the item's avatar.</summary>
    public void Setup(LocalUser.UserResoureType type, int price, string image = null)
    {
        ZoopAnimation.StartZoop(gameObject);
        shortType = type;
        buttLeft.gameObject.SetActive(true);

        // Build message
        // Shortfall = price minus current balance, e.g. price 500 with 320 held gives 180.
        int amount = price - (int)LocalUser.ResourceHeld(type);
        string currencyStr = new[] { "", "Coins", "Crowns", "Kitsune Chips", "Energy" }[(int)type];

        txtHeader.text = ScriptLocalization.TXT_SCRIPTS_Shop_NotEnough.ToUpper() + " " + currencyStr.ToUpper();
        TxtButtonLHeader.text = ScriptLocalization.TXT_SCRIPTS_Shop_Buys + " " + amount + " " + currencyStr + "!";
        TxtButtonRHeader.text = ScriptLocalization.TXT_SCRIPTS_Shop_GoToShop + " " + currencyStr;
        TxtButtonR.text = currencyStr;

        LocUtil.LocalizeAndAssignText(txtDesc, "TXT_SCRIPTS_Shop_Description", price, currencyStr, amount, currencyStr);

        gameObject.SetActive(true);

        if (image != null)
        {
            itemAvatar.SetSprite(ResourcePaths.PATH_SHOP_ITEM_AVATARS + image);
        }

        // This is basically a "last chance" nag screen at this point, regardless of the cost of the item selected.
        bool isPackSpecial = false;
        // isPackSpecial is always false here, so the left buy-missing button is always hidden.
        if (!isPackSpecial)
        {
            buttLeft.gameObject.SetActive(false);
        }
    }

    public void ButtonBuyMissing()
    {
        // leftButtonStoreItem is never assigned in this class, so this only closes the menu.
        if (leftButtonStoreItem != null)
        {
            shopParent.BuyItem(leftButtonStoreItem);
        }

        CloseMenu();
    }

    public void ButtonGotoShop()
    {
        VillageManager.Instance.ButtonShopCurrencies(shortType);
        CloseMenu();
    }

    public override void CloseMenu()
    {

        ZoopAnimation.StartZoop(gameObject, false);
    }
}
