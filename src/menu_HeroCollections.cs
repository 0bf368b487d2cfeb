using System.Linq;
using DB;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The hero collection: the owned heroes and the selected hero's page (rank, level, power, skills) with its rank-up.</summary>
public class menu_HeroCollections : GameMenu
{
	public Button m_ButtonRankup;
	public Text txtCount;
	public Transform m_ListParent;
	public Text txtName;
	public Text txtRank;
	public Text txtLevel;
	public Text txtPower;
	public Text txtRankupPieces;
	public subMenu_HeroSkills m_Skills;
	public bool rankupTutDone = false;
	public int selectedUnitID { get; private set; }

	Character SelectedUnit
	{
		get
		{
			Character c;
			return BlitzHelper.currentUser.units.TryGetValue(selectedUnitID, out c) ? c : null;
		}
	}

	/// <summary>Refreshes the list; selectUnitID picks a hero (-10 keeps the current one).</summary>
	public void Setup(bool hasNewUnits, int selectUnitID)
	{
		if (selectUnitID != -10)
			selectedUnitID = selectUnitID;
		LocalUser user = BlitzHelper.currentUser;
		if (user == null)
			return;
		if (SelectedUnit == null && user.units.Count > 0)
			selectedUnitID = user.units.Values.OrderByDescending(u => u.displayPower).First().unitID;
		if (txtCount != null)
			txtCount.text = user.units.Count.ToString();
		menu_HeroGrid.ListUnits(m_ListParent, unit => Setup(false, unit.unitID));
		Character c = SelectedUnit;
		if (c != null)
		{
			txtName.text = c.localizedDisplayName;
			txtRank.text = c.rank.ToString();
			txtLevel.text = c.level + "/" + c.maxLevel;
			txtPower.text = Mathf.RoundToInt(c.displayPower).ToString();
			CraftingDB.cRequirement pieces = ClassDB.GetRankupItem(c.classID, c.rank);
			txtRankupPieces.text = pieces == null ? string.Empty : ItemManager.GetItemCount(pieces.reqKey) + "/" + pieces.reqVal;
			m_ButtonRankup.interactable = CanRankup(c);
			m_Skills.Setup(c);
		}
		NotificationManager.UpdateUpgradeNotifications();
	}

	/// <summary>The rank-up takes the rank's recipe: the class's hero pieces and coins.</summary>
	static bool CanRankup(Character c)
	{
		CraftingDB.cRequirement pieces = ClassDB.GetRankupItem(c.classID, c.rank);
		return pieces != null && CraftingDB.GetCraftingRequirement(pieces.craftingID).All(r =>
			r.craftingReqType == CraftingDB.ITEM_CRAFTING_REQUIREMENT_TYPE ? ItemManager.GetItemCount(r.reqKey) >= r.reqVal
			: r.craftingReqType != CraftingDB.CURRENCY_CRAFTING_REQUIREMENT_TYPE || BlitzHelper.currentUser.UserHasResources(r.reqKey, r.reqVal, false));
	}

	/// <summary>Opened with no hero chosen (the rank-up tutorial's step): the hero that can rank up, where there is one.</summary>
	void Start()
	{
		if (selectedUnitID == 0)
			Setup(false, BlitzHelper.currentUser.units.Values.Where(CanRankup).Select(u => u.unitID).FirstOrDefault());
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetBottomVisible(false);
			VillageManager.Instance.SetTopVisible(false, false, true, false, false, false, false, false);
		}
	}

	/// <summary>Ranks the selected hero up with its rank's recipe; the server refuses it without the materials.</summary>
	public void ButtonRankup()
	{
		rankupTutDone = true;
		Character c = SelectedUnit;
		CraftingDB.cRequirement pieces = c != null ? ClassDB.GetRankupItem(c.classID, c.rank) : null;
		if (pieces == null)
			return;
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		ServerManager.Instance.SendMSG_villageCraft(pieces.craftingID, "rankup", c.unitID, null);
	}

	public override void OnMenuClose()
	{
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetBottomVisible(true);
			VillageManager.Instance.SetTopVisible(true);
		}
	}

	public void ButtonClose()
	{
		CloseMenu();
	}
}
