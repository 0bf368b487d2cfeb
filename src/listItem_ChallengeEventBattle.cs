using UnityEngine;
using UnityEngine.UI;

/// <summary>A row of the challenge event menu: a battle, its reward (collected or not) and its fight button, which opens the hero picker for it.</summary>
public class listItem_ChallengeEventBattle : MonoBehaviour
{
	public Text txtName;
	public Text txtState;
	public Button buttFight;

	public void Setup(GSChallengeEventBattle battle, subMenu_HeroPicker heroPicker)
	{
		var mission = new menu_Map.MapLocation.Mission { m_BattleID = battle.battleID, m_MissionName = DB.BattleDB.GetAllBattles()[battle.battleID].localizedDisplayName };
		txtName.text = mission.m_MissionName;
		txtState.text = (battle.collected ? "Collected: " : "Reward: ") + DB.ItemDB.GetItem(battle.rewardItemID).localizedDisplayName;
		buttFight.onClick.AddListener(() => heroPicker.Setup(mission));
		gameObject.SetActive(true);
	}
}
