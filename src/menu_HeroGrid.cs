using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The hero list: a grid of the owned heroes; a tap on one opens its page in the hero collection.</summary>
public class menu_HeroGrid : GameMenu
{
	public Text txtCount;
	public Transform m_GridParent;

	public void Setup()
	{
		if (txtCount != null && BlitzHelper.currentUser != null)
			txtCount.text = BlitzHelper.currentUser.units.Count.ToString();
		ListUnits(m_GridParent, unit => VillageManager.Instance.OpenMenuAsync<menu_HeroCollections>(VillageManager.MenuType.Menu_HeroCollection,
			menu => menu.Setup(false, unit.unitID)));
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetBottomVisible(false);
			VillageManager.Instance.SetTopVisible(true, false, true, false, false, false, false, false);
		}
	}

	/// <summary>Lists the owned heroes under the parent, strongest first; a tap on one selects it.</summary>
	public static void ListUnits(Transform parent, Action<Character> onSelected)
	{
		foreach (Transform child in parent)
			Destroy(child.gameObject);
		foreach (Character unit in BlitzHelper.currentUser.units.Values.OrderByDescending(u => u.displayPower))
		{
			listItem_Unit item = listItem_Unit.Instantiate(unit);
			item.transform.SetParent(parent, false);
			item.GetComponent<Core.UI.ButtonBehaviour>().onClick.AddListener(() => onSelected(unit));
		}
	}

	public override void CloseMenu()
	{
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetBottomVisible(true);
			VillageManager.Instance.SetTopVisible(true);
		}
		base.CloseMenu();
	}
}
