using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The summoning portal menu. Preloaded by the village and only hidden when closed. Shows how many
/// summon keys (item category Key) the player holds; a summon shows the result card and reports
/// onHeroesSummoned.
/// </summary>
public class menu_HeroSummoner : GameMenu
{
	public delegate void HeroesSummoned(Character summoned);
	public static event HeroesSummoned onHeroesSummoned;

	public subMenu_SummonResult m_SummonResult;
	public Text txtKeyCount;

	public bool isDoingTutorialDrag = false;
	public bool isTutorialCentuar = false;
	public bool isInitialized { get; private set; }
	public int keyCount { get; private set; }

	bool m_TutorialFirstKey;

	public void Initialize()
	{
		isInitialized = true;
		ForceCheckKeys();
	}

	/// <summary>Recounts the summon keys the player owns.</summary>
	public void ForceCheckKeys()
	{
		int count = 0;
		LocalUser user = BlitzHelper.currentUser;
		if (user != null && user.items != null)
		{
			foreach (KeyValuePair<int, int> kv in user.items)
			{
				Item item = DB.ItemDB.GetItem(kv.Key);
				if (item != null && item.category == (int)ItemCategory.Key && kv.Value > 0)
					count += kv.Value;
			}
		}
		keyCount = count;
		if (txtKeyCount != null)
			txtKeyCount.text = count.ToString();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		ItemManager.OnItemsUpdate += ItemsUpdated;
		ForceCheckKeys();
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetBottomVisible(false);
			VillageManager.Instance.SetTopVisible(true, false, true, true, true, true, true, false);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		ItemManager.OnItemsUpdate -= ItemsUpdated;
	}

	void ItemsUpdated(Dictionary<int, int> deltas, string source)
	{
		ForceCheckKeys();
	}

	/// <summary>Tutorial: waits for the player to drag a key into the portal (first or second key).</summary>
	public void DoTutorialWaitForDrag(bool firstKey)
	{
		m_TutorialFirstKey = firstKey;
		isDoingTutorialDrag = true;
	}

	/// <summary>The key was dropped on the portal.</summary>
	public void KeyDropped()
	{
		isDoingTutorialDrag = false;
	}

	/// <summary>Shows a summoned hero: a new hero, or hero pieces when it is already owned.</summary>
	public void SummonHero(GSCharacter summoned, int heroPieceQuantity)
	{
		if (summoned == null)
			return;
		LocalUser user = BlitzHelper.currentUser;
		Character owned = user != null ? user.GetUnitByClassID(summoned.classID) : null;
		Character shown = owned ?? (summoned as Character);
		if (m_SummonResult != null && shown != null)
		{
			m_SummonResult.gameObject.SetActive(true);
			m_SummonResult.Setup(shown, owned != null, heroPieceQuantity);
			m_SummonResult.Show();
		}
		if (onHeroesSummoned != null && shown != null)
			onHeroesSummoned(shown);
	}

	/// <summary>The result card was closed.</summary>
	public void ResultMenuClosed()
	{
		if (m_SummonResult != null)
			m_SummonResult.gameObject.SetActive(false);
		ForceCheckKeys();
	}

	public override void OnMenuClose()
	{
		isDoingTutorialDrag = false;
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetBottomVisible(true);
			VillageManager.Instance.SetTopVisible(true);
		}
	}

	public void ButtonBack()
	{
		CloseMenu();
	}
}
