using System.Collections.Generic;
using ServerObjects;

/// <summary>
/// What the next (or current) battle is made of. Static, so it survives the scene loads between the
/// village, PreBattleClear, Battle and PostBattleClear.
/// </summary>
public static class BattleInitData
{
	public static int mapID;
	public static Character[] heroes;
	public static List<Character[]> enemies;	// one array per wave
	public static string areaName = string.Empty;
	public static string levelName = string.Empty;
	public static int difficulty;
	public static int friendshipCombosDone;
	public static bool isBattleTest;
	public static bool lastBattleWon;
	public static bool battleHasBeenBeatenBefore;
	public static bool pvpFaked;
	public static bool returnToVillageHome;
	public static int pvpID;
	public static pvpOppData pvpOpponentData;
	public static List<pvpOppData> potentialOpponentsData;
	public static int playerTrophies;
	public static int playerBrawlRank;
	public static int opponentBrawlRank;

	static int s_BattleID;
	static int s_LastBattleID;

	public static int GetBattleID() { return s_BattleID; }

	/// <summary>Also remembered as the last battle, which the village reads after the battle.</summary>
	public static void SetBattleID(int battleID)
	{
		s_BattleID = battleID;
		if (battleID > 0) s_LastBattleID = battleID;
	}

	public static int GetLastBattleID() { return s_LastBattleID; }

	public static void Reset()
	{
		mapID = 0;
		heroes = null;
		enemies = null;
		areaName = string.Empty;
		levelName = string.Empty;
		difficulty = 0;
		friendshipCombosDone = 0;
		isBattleTest = false;
		lastBattleWon = false;
		battleHasBeenBeatenBefore = false;
		pvpFaked = false;
		returnToVillageHome = false;
		pvpID = 0;
		pvpOpponentData = null;
		playerTrophies = 0;
		playerBrawlRank = 0;
		opponentBrawlRank = 0;
		s_BattleID = 0;
		s_LastBattleID = 0;
	}
}
