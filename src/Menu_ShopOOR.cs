using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Not-enough-currency popup naming the shortfall for the item the player picked and offering the
/// currency shop.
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

    public menu_ShopOOR()
    {
    }

    public void Setup(listItem_Shop selectedItem, menu_Shop myParent)
    {
        ZoopAnimation.StartZoop(gameObject);
        // Cost key is the currency ID (1 crowns, 2 coins) and value is the price.
        var cost = DB.StoreDB.GetStoreItemCost(selectedItem.m_StoreObj.craftingID);
        shopParent = myParent;
        buttLeft.gameObject.SetActive(true);

        // Build message
        int amount = 0;
        // Shortfall = price minus current balance, e.g. price 500 with 320 held gives 180. Stays 0
        // for any other currency key.
        if (cost.Key == 1)
            amount = cost.Value - (int)CurrencyManager.getCurrency(CurrencyManager.HARD_CURRENCY_TYPE);

        if (cost.Key == 2)
            amount = cost.Value - (int)CurrencyManager.getCurrency(CurrencyManager.SOFT_CURRENCY_TYPE);

        // Any key other than 2 is labelled as crowns.
        string currencyStr = (cost.Key == 2 ? "Coins" : "Crowns");

        txtHeader.text = ScriptLocalization.TXT_SCRIPTS_Shop_NotEnough.ToUpper() + " " + currencyStr.ToUpper();
        TxtButtonLHeader.text = ScriptLocalization.TXT_SCRIPTS_Shop_Buys + " " + amount + " " + currencyStr + "!";
        TxtButtonRHeader.text = ScriptLocalization.TXT_SCRIPTS_Shop_GoToShop + " " + currencyStr;
        TxtButtonR.text = currencyStr;

        LocUtil.LocalizeAndAssignText(txtDesc, "TXT_SCRIPTS_Shop_Description", cost.Value, currencyStr, amount, currencyStr);

        gameObject.SetActive(true);

        if (selectedItem.m_StoreObj.image != null)
        {
            itemAvatar.SetSprite(ResourcePaths.PATH_SHOP_ITEM_AVATARS + selectedItem.m_StoreObj.image);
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
        shopParent.SetMenuState(menu_Shop.StoreCategory.currencies, false, LocalUser.UserResoureType.none);
        CloseMenu();
    }

    public override void CloseMenu()
    {

        ZoopAnimation.StartZoop(gameObject, false);
    }
}
