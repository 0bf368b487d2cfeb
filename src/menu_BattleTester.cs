using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Dev battle tester: pick a battle and a team of heroes (any class, levels editable in the hero
/// info), then fight it as a test battle (no server report).
/// </summary>
public class menu_BattleTester : GameMenu
{
	public listItem_BattleTesterHeroSelect[] heroSlots = new listItem_BattleTesterHeroSelect[0];
	public submenu_BattleTesterHeroInfo heroInfo;
	public UnityEngine.UI.InputField battleIDInput;
	public int battleID;
	public List<GSCharacter> availableClasses = new List<GSCharacter>();

	public void Setup()
	{
		gameObject.SetActive(true);
		availableClasses = GSStaticData<GSCharacter>.data == null ? new List<GSCharacter>() :
			GSStaticData<GSCharacter>.data.Values.Where(c => c != null && c.enabled).ToList();
		if (battleID <= 0 && DB.BattleDB.GetAllBattles().Count > 0)
			battleID = DB.BattleDB.GetAllBattles().Keys.Min();
		if (battleIDInput != null) battleIDInput.text = battleID.ToString();
		for (int i = 0; i < heroSlots.Length; i++)
		{
			if (heroSlots[i] == null) continue;
			Character c = i < availableClasses.Count ? Character.FromCharacter(availableClasses[i], 0, -(i + 1)) : null;
			heroSlots[i].Setup(c);
		}
	}

	public void SelectHero(int slot)
	{
		if (slot < 0 || slot >= heroSlots.Length || heroInfo == null) return;
		heroInfo.Setup(heroSlots[slot].character, heroSlots[slot]);
	}

	/// <summary>
	/// A test battle: BattleInitData gets the slots' heroes and the battle's waves from BattleDB,
	/// with no user, stamina or server start (the battle ends back in the tester).
	/// </summary>
	public void ButtonFight()
	{
		int parsed;
		if (battleIDInput != null && int.TryParse(battleIDInput.text, out parsed)) battleID = parsed;
		List<Character> heroes = heroSlots.Where(s => s != null && s.character != null).Select(s => s.character).ToList();
		if (heroes.Count == 0 || !DB.BattleDB.GetAllBattles().ContainsKey(battleID)) return;
		BattleStart.SetUpBattle(battleID, heroes.ToArray());
		BattleInitData.isBattleTest = true;
		BattleInitData.SetBattleID(battleID);
		UnityEngine.SceneManagement.SceneManager.LoadScene("PreBattleClear");
	}
}
