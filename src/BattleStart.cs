using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using ServerObjects;

/// <summary>
/// Fills BattleInitData for a PvE or PvP battle and sends the game to it (PreBattleClear → Battle).
/// </summary>
public static class BattleStart
{
	public const string SAVED_KEY = "BattleStartAuthenticationSaved";

	class SavedStart
	{
		public int battleID;
		public List<int> unitIDs;
		public int pvpID;
	}

	/// <summary>
	/// Tells the server the battle with these heroes starts (it spends the battle's stamina) and
	/// records it under BattleStartAuthenticationSaved until the battle is over, so an interrupted
	/// start is known. onStarted runs once the server agreed, onFailed when it refused; both may be null.
	/// </summary>
	public static void BattleStartAuthentication(int battleID, List<int> unitIDs, Action onStarted, Action onFailed)
	{
		if (battleID <= 0)
		{
			if (onFailed != null) onFailed();
			return;
		}
		BattleInitData.SetBattleID(battleID);
		var saved = new SavedStart { battleID = battleID, unitIDs = unitIDs ?? new List<int>(), pvpID = 0 };
		PlayerPrefs.SetString(SAVED_KEY, JsonConvert.SerializeObject(saved));
		PlayerPrefs.Save();
		ServerManager.Instance.SendMSG_battleStart(battleID, saved.unitIDs, resp =>
		{
			if (!resp.success)
			{
				PlayerPrefs.DeleteKey(SAVED_KEY);
				if (onFailed != null) onFailed();
				return;
			}
			Singleton<AnalyticsManager>.Instance.DoBattleStart(resp, null, "pve", battleID, saved.unitIDs, DB.BattleDB.GetBattleStaminaCost(battleID));
			if (onStarted != null) onStarted();
		});
	}

	/// <summary>
	/// PvE: refused (the out-of-stamina menu opens) when the battle's stamina cost is more than the
	/// player has; else the server starts it, then BattleInitData gets the heroes (copies, so the
	/// battle's hp stays out of the owned units) and the enemy waves of BattleDB, and PreBattleClear
	/// loads.
	/// </summary>
	public static bool StartBattle(int battleID, List<Character> heroes)
	{
		if (!BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.staminaPVE, DB.BattleDB.GetBattleStaminaCost(battleID), true))
			return false;
		if (SetUpBattle(battleID, Copies(heroes)))
			BattleInitData.battleHasBeenBeatenBefore = DB.BattleDB.BattleIsBeaten(battleID);
		BattleStartAuthentication(battleID, BattleInitData.heroes.Select(h => h.unitID).ToList(), () => SceneManager.LoadScene("PreBattleClear"), null);
		return true;
	}

	/// <summary>
	/// BattleInitData for a PvE battle: these heroes against the battle's enemy waves of BattleDB, with
	/// its map, difficulty and names; false (no map or names) when BattleDB has no such battle.
	/// </summary>
	public static bool SetUpBattle(int battleID, Character[] heroes)
	{
		BattleInitData.Reset();
		BattleInitData.heroes = heroes;
		BattleInitData.enemies = new List<Character[]>();
		Dictionary<int, List<Character>> waves = DB.BattleDB.GetBattleEnemies(battleID);
		foreach (int group in waves.Keys.OrderBy(k => k))
		{
			BattleInitData.enemies.Add(waves[group].ToArray());
		}
		DB.BattleDB.BattleDBItem battle;
		if (!DB.BattleDB.GetAllBattles().TryGetValue(battleID, out battle))
			return false;
		BattleInitData.mapID = battle.mapID;
		BattleInitData.difficulty = battle.difficulty;
		BattleInitData.levelName = battle.localizedDisplayName;
		DB.BattleDB.BattleZone zone;
		if (DB.BattleDB.GetAllBattleZones().TryGetValue(battle.zoneID, out zone))
		{
			BattleInitData.areaName = zone.localizedName;
		}
		return true;
	}

	/// <summary>Copies of the heroes, so the battle's hp stays out of the owned units.</summary>
	static Character[] Copies(List<Character> heroes)
	{
		return heroes.Where(h => h != null).Select(h => Character.FromCharacter(h, h.exp, h.unitID, h.unitKeys, h.rank)).ToArray();
	}

	/// <summary>
	/// PvP: one wave of the opponent's defenders against the player's team. A battle before the
	/// placement keys are all held is a placement match (its enemies are faked); the ranks of both
	/// players in the brawl are kept for the result screen.
	/// </summary>
	public static void StartMultBattle(List<Character> heroes, List<Character> enemies, int pvpID, pvpOppData opponent)
	{
		BattleInitData.Reset();
		BattleInitData.heroes = Copies(heroes);
		BattleInitData.enemies = new List<Character[]> { enemies.Where(e => e != null).ToArray() };
		BattleInitData.pvpID = pvpID;
		BattleInitData.pvpOpponentData = opponent;
		BattleInitData.pvpFaked = DB.PvpDB.s_PlacementMatchkeys.Any(k => !BlitzHelper.currentUser.keys.ContainsKey(k));
		BattleInitData.mapID = 1;
		BattleInitData.playerTrophies = BlitzHelper.currentUser.pvpTrophies;
		Singleton<BrawlManager>.Instance.GetBrawl(brawl =>
		{
			BrawlUser player = brawl == null ? null : brawl.UserByID(BlitzHelper.currentUser.ID);
			BrawlUser opp = brawl == null || opponent == null ? null : brawl.UserByID(opponent.userID);
			BattleInitData.playerBrawlRank = player != null ? player.rank : 0;
			BattleInitData.opponentBrawlRank = opp != null ? opp.rank : 0;
		});
		BattleInitData.areaName = string.Empty;
		BattleInitData.levelName = opponent != null && !string.IsNullOrEmpty(opponent.username) ? opponent.username : string.Empty;
		var saved = new SavedStart { battleID = 0, unitIDs = BattleInitData.heroes.Select(h => h.unitID).ToList(), pvpID = pvpID };
		PlayerPrefs.SetString(SAVED_KEY, JsonConvert.SerializeObject(saved));
		PlayerPrefs.Save();
		SceneManager.LoadScene("PreBattleClear");
	}
}
