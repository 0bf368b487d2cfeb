/// <summary>
/// Tutorial-gated UI elements; a UITutorialStateHandler on an element names its type.
/// </summary>
public enum UITutorialType
{
	/// <summary>
	/// Values are implicit, starting at 0 for Arena_Fight and rising by one in order. Inserting or
	/// reordering members changes the number of every later member, and any value stored as a
	/// number would then name another element.
	/// </summary>
	Arena_Fight,
	Arena_MatchFoundFight,
	Back_Button,
	Combat_HeroInfo,
	Combat_Options,
	HeroMenu_SkillListItem,
	HeroMenu_SkillUpradeButton,
	Village_ButtonArena,
	Village_ButtonGoals,
	Village_ButtonGuild,
	Village_ButtonHeroes,
	Village_ButtonMail,
	Village_ButtonOptions,
	Village_ButtonQuests,
	Village_ButtonShop,
	Village_ButtonSummon,
	Village_ButtonSummonHitbox,
	Village_ButtonWorld,
	Village_HeroRankupButton,
	Village_MapHardMode,
	Village_MapPropertyButton,
	Village_SideQuestAutoTeam,
	Village_SideQuestCollect,
	Village_SideQuestGo,
	Village_SideQuestGoTutorial,
	Village_SideQuestPickQuestTutorial,
	Village_SideQuestSelectFight,
	Village_TopUI,
}
