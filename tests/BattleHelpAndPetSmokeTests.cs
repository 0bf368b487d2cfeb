using System.Linq;
using Host;
using Xunit;

// The battle's skill tooltip and status effects help, and a pet's equip smoke, as a player meets them.
public class BattleHelpAndPetSmokeTests {
	const string Tooltip = "BattleUIManager/skillSelectionPanel/mTooltip/boxTransform/skillNameText";

	[Fact]
	public void InBattleASkillsTooltipAndTheStatusEffectsHelpOpenAndHide() {
		using (var world = new GameWorld()) {
			BattleTests.StartBattle(world, 0, BattleTests.Mission, BattleTests.ROGUE);
			Assert.Contains(Tooltip + ": VENOM BLADE", world.Do("press BattleUIManager/skillSelectionPanel/mSkillButtons[1]/mButton"));
			Assert.DoesNotContain(Tooltip, world.Do("press BattleUIManager/tapoutsideDetectorPanel/tapoutsideDetector"));

			Assert.Contains("[button] StatusEffectsHelpPopup/closeButton", world.Do("press StatusEffectsHelpButton"));
			Assert.True(GameHost.Find<StatusEffectsHelpPopup>().GetComponentsInChildren<StatusEffectsHelpItem>().Length == 2);
			Assert.DoesNotContain("StatusEffectsHelpPopup", world.Do("press StatusEffectsHelpPopup/closeButton"));
		}
	}

	// The smoke prefab is made inactive before its skeleton is looked up, so the lookup includes inactive objects.
	[Fact]
	public void APetsEquipSmokePlaysOverTheHeroAndIsRemoved() {
		using (var world = new GameWorld()) {
			world.Do("press VillageManager/Heroes");
			world.Do("tap PetEquip.playSmoke");
			PetEquip hero = UnityEngine.Object.FindObjectsOfType<PetEquip>().Single(p => p.smokeSkeletonGraphic != null);
			Assert.Equal("Smoke", hero.smokeSkeletonGraphic.AnimationState.GetCurrent(0).Animation.Name);
			Assert.True(hero.smokeSkeletonGraphic.gameObject.activeInHierarchy);
			world.Do("tap PetEquip.removeSmoke");
			Assert.Null(hero.smokeSkeletonGraphic);
		}
	}
}
