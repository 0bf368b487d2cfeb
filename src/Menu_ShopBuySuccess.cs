/*
 * Purchase-success popup with no members beyond its empty constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public class menu_ShopBuySuccess : GameMenu
{
    public menu_ShopBuySuccess()
    {
    }
}
