/*
 * Copies a character's side (0 for the hero team, 1 otherwise), team index and boss flag, and
 * keeps the character itself.
 */
using Core;

public class TurnOrderData {
    public int teamID;
	public int teamIndex;
	public bool isBoss;
	public BattleCharacter battleCharacter;
	
	public TurnOrderData(BattleCharacter battleCharacter) {
		teamID = battleCharacter.isHeroTeam ? 0 : 1;
		teamIndex = battleCharacter.teamIndex;
		isBoss = battleCharacter.character.isBoss;
		this.battleCharacter = battleCharacter;
	}
}
