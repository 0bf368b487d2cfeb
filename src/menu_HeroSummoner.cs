using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The summoning portal menu. Preloaded by the village and only hidden when closed. Shows how many
/// summon keys (item category Key) the player holds and a row for each kind owned; the key taken up
/// from its row and dropped on the portal is crafted into a hero by the server, the portal plays and
/// the result card shows it; onHeroesSummoned reports it.
/// </summary>
public class menu_HeroSummoner : GameMenu
{
	public delegate void HeroesSummoned(Character summoned);
	public static event HeroesSummoned onHeroesSummoned;

	public subMenu_SummonResult m_SummonResult;
	public SummonPortalBehaviour m_SummonPortal;
	public Text txtKeyCount;
	public Transform m_KeyParent;

	public bool isDoingTutorialDrag = false;
	public bool isTutorialCentuar = false;
	public bool isInitialized { get; private set; }
	public int keyCount { get; private set; }

	bool m_TutorialFirstKey;
	GSSummonKey m_DraggedKey;

	public void Initialize()
	{
		isInitialized = true;
		m_SummonResult.m_SummonPortal = m_SummonPortal;
		ForceCheckKeys();
	}

	/// <summary>
	/// Recounts the summon keys the player owns; each kind owned has its row (its SummonKey's prefab
	/// with its count) in the keys' sort order, and a press on it takes that key up.
	/// </summary>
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
		foreach (Transform row in m_KeyParent)
			Destroy(row.gameObject);
		foreach (GSSummonKey key in GSSummonKey.data.Values.OrderBy(k => k.sortOrder).Where(k => ItemManager.GetItemCount(k.itemID) > 0))
		{
			GameObject row = Instantiate(Singleton<ABM>.Instance.loadAsset<GameObject>(key.prefabName), m_KeyParent, false);
			row.GetComponentInChildren<Text>(true).text = ItemManager.GetItemCount(key.itemID).ToString();
			row.GetComponent<Button>().onClick.AddListener(() => m_DraggedKey = key);
		}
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
			// The summoner review starts only from here, once the summoner opens.
			if (IntroTutorialManager.Instance != null && !IntroTutorialManager.isTutorial)
				IntroTutorialManager.Instance.ForceConditionalTutorialCheck(IntroTutorialManager.ConditionalTutType.SUMMONER_REVIEW);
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

	/// <summary>
	/// A key was dropped on the portal: the key taken up from its row is crafted with its hero egg
	/// recipe (a hero of its summon group); the server's hero (or its pieces) is then shown.
	/// </summary>
	public void KeyDropped()
	{
		isDoingTutorialDrag = false;
		GSSummonKey key = m_DraggedKey;
		m_DraggedKey = null;
		int craftingID = key != null ? DB.CraftingDB.GetCraftingIDFromEggItem(key.itemID) : 0;
		if (craftingID == 0 || m_SummonPortal.m_isSummoning)
			return;
		m_SummonPortal.StartSummon();
		ServerManager.Instance.SendMSG_villageCraft(craftingID, "summon", -10, resp =>
		{
			if (resp.unitsAdded != null)
				foreach (ServerObjects.unitDataObj unit in resp.unitsAdded.Values)
					SummonHero(GSCharacter.ByClassID(unit.classID), 0);
			if (resp.itemsAdded != null)
				foreach (ServerObjects.itemsAddedObj pieces in resp.itemsAdded)
					SummonHero(GSCharacter.ByTokenID(pieces.itemID), pieces.quantity);
		});
	}

	/// <summary>
	/// Shows a summoned hero on the result card once the portal has played: a new hero, or hero
	/// pieces when it is already owned. A hero the player doesn't own yet (the tutorial's summon, not
	/// a key's) is crafted from its hero egg, so it joins the player.
	/// </summary>
	public void SummonHero(GSCharacter summoned, int heroPieceQuantity)
	{
		if (summoned == null)
			return;
		summoned = GSCharacter.ByClassID(summoned.classID) ?? summoned;
		LocalUser user = BlitzHelper.currentUser;
		Character owned = user != null ? user.GetUnitByClassID(summoned.classID) : null;
		int heroEgg = owned == null ? DB.CraftingDB.GetHeroEggCraftingID(summoned.classID) : 0;
		if (heroEgg > 0)
			ServerManager.Instance.SendMSG_villageCraft(heroEgg, "summon", -10, null);
		Character shown = owned ?? Character.FromCharacter(summoned, 0, 0);
		bool duplicate = owned != null && heroPieceQuantity > 0;
		if (!m_SummonPortal.m_isSummoning)
			m_SummonPortal.StartSummon();
		m_SummonResult.Setup(shown, duplicate, heroPieceQuantity);
		StartCoroutine(ShowResult(duplicate ? heroPieceQuantity : 0));
		if (onHeroesSummoned != null)
			onHeroesSummoned(shown);
	}

	/// <summary>The card shows once the portal has played; the piece bar then fills a piece at a time over 1.6 s.</summary>
	IEnumerator ShowResult(int pieces)
	{
		while (m_SummonPortal.m_isSummoning)
			yield return null;
		m_SummonResult.Show();
		for (int i = 0; i < pieces; i++)
		{
			yield return new WaitForSeconds(1.6f / pieces);
			m_SummonResult.PerformHeroPieceIncrease();
		}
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
