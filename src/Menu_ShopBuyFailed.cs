/*
 * Purchase-failed popup; Setup only activates the menu object, and each button handler writes an
 * error to the log.
 */
using UnityEngine;
using UnityEngine.UI;

public class menu_ShopBuyFailed : GameMenu
{
    public menu_ShopBuyFailed()
    {
    }

    public void Setup()
    {
        gameObject.SetActive(true);
    }

    public void ButtonRetryPurchase()
    {
        Debug.LogError("this button does nothing");
    }

    public void ButtonContactSupport()
    {
        Debug.LogError("this button does nothing");
    }
}
