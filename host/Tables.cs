// The scene table and the prefab table: what each unwritten scene and prefab holds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host {
	/// <summary>
	/// Describes one object to build: its name, the names of its component types and the inspector
	/// data to give them. The same shape serves scene roots, prefabs, children and Parts entries.
	/// Each builder method stores into a field and returns this same Entry, so a whole object is
	/// declared as one chained expression inside the tables' initializers. Nothing in Entry builds
	/// anything itself.
	/// </summary>
	public class Entry {
		/// <summary>
		/// The object's name. A Prefabs entry repeats its own key, a Parts entry uses the field's
		/// name, and a scene root's name is what a Shows target such as "StatusEffectsHelpPopup"
		/// refers to.
		/// </summary>
		public string Name;
		/// <summary>
		/// Component types named as strings, in the order given. Unity types are short
		/// ("RectTransform", "Camera") and others carry their namespace
		/// ("UnityEngine.EventSystems.EventSystem"). Called with only a name, params leaves an
		/// empty array, not null.
		/// </summary>
		public string[] Components;
		// field name -> prefab name, for inspector fields that must hold a real prefab
		public Dictionary<string, string> Prefabs = new Dictionary<string, string>();
		public Entry(string name, params string[] components) { Name = name; Components = components; }
		/// <summary>
		/// Maps a field to a prefab by name, and that name is a key of Tables.Prefabs: "elogPrefab"
		/// -&gt; "ELog", or "questFramePrefab" -&gt; its own name. The dictionary indexer
		/// overwrites, so a second With for the same field replaces the first rather than throwing.
		/// </summary>
		public Entry With(string field, string prefab) { Prefabs[field] = prefab; return this; }
		// inspector wiring: "field" (a Button's onClick) or "field.event" -> a public method of the component
		public Dictionary<string, string> Wiring = new Dictionary<string, string>();
		/// <summary>
		/// Same overwrite rule as With, so each key holds one method. Example: the village's
		/// m_ButtonWorld goes to VillageManager.ButtonMap. Menu_AccountName wires txtInputName
		/// twice, as "txtInputName.onValueChanged" and "txtInputName.onEndEdit", and those distinct
		/// keys let both stand.
		/// </summary>
		public Entry Wire(string fieldEvent, string method) { Wiring[fieldEvent] = method; return this; }
		// inspector data: field -> its value, made from the object being built
		public Dictionary<string, Func<GameObject, object>> Values = new Dictionary<string, Func<GameObject, object>>();
		/// <summary>
		/// The value is a function of the object being built so it can reach into that object. The
		/// status effects popup's "popup" finds its ZoopAnimation child, and its "zoopTarget" reads
		/// popup back off its own StatusEffectsHelpPopup, which gives the object only once popup is
		/// assigned. Constants are wrapped in lambdas that ignore the object, as SpeedSim's turns
		/// (_ =&gt; 12). Overwrites like With.
		/// </summary>
		public Entry Set(string field, Func<GameObject, object> value) { Values[field] = value; return this; }
		// an object that starts inactive; objects under it (the inspector's children); a button that
		// shows another root of the scene, or an object under it "ROOT/PATH" (the inspector's GameObject.SetActive(true) on its click)
		public bool Active = true;
		/// <summary>
		/// Only ever clears Active, which starts true; nothing sets it back. The status effects
		/// popup and Menu_Shop's buy-success child start this way, the popup to be shown later by
		/// the help button's Shows.
		/// </summary>
		public Entry Inactive() { Active = false; return this; }
		public List<Entry> Children = new List<Entry>();
		/// <summary>
		/// Appends, so repeated Holds calls add up and nothing stops the same child being listed
		/// twice; Menu_Options uses it for its two audio toggles.
		/// </summary>
		public Entry Holds(params Entry[] children) { Children.AddRange(children); return this; }
		/// <summary>
		/// Null unless Shows is called. It holds either a root name of the same scene
		/// ("StatusEffectsHelpPopup") or "ROOT/PATH", as in the battle options button's
		/// "BattleUIManager/battleOptionsMenu", a field that Tables.SubScreens also lists as
		/// starting inactive.
		/// </summary>
		public string ShowsRoot;
		/// <summary>
		/// A later call replaces the earlier target, so one button shows one object.
		/// </summary>
		public Entry Shows(string root) { ShowsRoot = root; return this; }
	}

	/// <summary>
	/// Static tables describing what to build; readonly fixes only each reference, so entries can
	/// still be added or changed at run time. The initializers run once, in textual order, when
	/// Tables is first touched, and they evaluate the Hub and DevScenes members and constants like
	/// MAX_UNITS at that moment. An exception in any of them, or a key given twice in one
	/// collection initializer (Add throws ArgumentException), fails the type's initialization.
	/// Outside Scenes and Prefabs most keys are "Type.field", a component type and one of its
	/// fields.
	/// </summary>
	public static class Tables {
		// Scene name -> its root objects.
		public static readonly Dictionary<string, Entry[]> Scenes = new Dictionary<string, Entry[]> {
			{ "real_start_scene", new[] { new Entry("RealStartSceneManager", "RealStartSceneManager").With("elogPrefab", "ELog").With("loadingManagerPrefab", "LoadingManager") } },
			{ "StartScene", new[] { new Entry("StartSceneManager", "StartSceneManager").With("introTutorialPrefab", "IntroTutorialManager").With("loadingManager", "LoadingManager") } },
			{ "SocialAccountCheck", new[] { new Entry("SocialAccountCheckSceneManager", "SocialAccountCheckSceneManager") } },
			{ "LoginScene", new[] { new Entry("LoginManager", "LoginManager") } },
			{ "Village", new[] { new Entry("VillageManager", "VillageManager").Set("m_ButtonWorld", Hub.Button("Butt_World", UITutorialType.Village_ButtonWorld)).Wire("m_ButtonWorld", "ButtonMap")
				.Set("m_ButtonHeroes", Hub.Button("Heroes", UITutorialType.Village_ButtonHeroes)).Wire("m_ButtonHeroes", "ButtonHeroCollection")
				.Set("m_ButtonSummon", Hub.Button("Button_Summoner", UITutorialType.Village_ButtonSummon)).Wire("m_ButtonSummon", "ButtonSummoner")
				.Set("m_ButtonStore", Hub.Button("Butt_Shop", UITutorialType.Village_ButtonShop)).Wire("m_ButtonStore", "ButtonShop")
				.Set("m_ButtonArena", Hub.Button("m_ButtonArena", UITutorialType.Village_ButtonArena)).Wire("m_ButtonArena", "ButtonPvp")
				.Set("m_ButtonGoals", Hub.Button("m_ButtonGoals", UITutorialType.Village_ButtonGoals)).Wire("m_ButtonGoals", "ButtonDailyQusts")
				.Set("m_ButtonQuests", Hub.Button("m_ButtonQuests", UITutorialType.Village_ButtonQuests)).Wire("m_ButtonQuests", "ButtonQuests"),
				new Entry("Tooltip", "RectTransform", "Tooltip"), new Entry("RewardTooltip", "RectTransform", "RewardTooltip"), new Entry("QuestCheckImage", "QuestCheckImage") } },
			{ "PreBattleClear", new[] { new Entry("PreBattleClearManager", "PreBattleClearManager") } },
			{ "Battle", new[] { new Entry("BattleUIManager", "BattleUIManager", "CanvasGroup").Wire("battleLostPanelButton", "ButtonBackToVillage"), new Entry("Main Camera", "Camera", "GLAutoClear"), new Entry("token_pvp_mainmesh", "MeshRenderer"),
				// the status effects help (opened by its button, closed by its own), the dev panel and input cheat
				new Entry("StatusEffectsHelpPopup", "RectTransform", "CanvasGroup", "StatusEffectsHelpPopup", "AutoZoop").Inactive().Set("popup", go => DevScenes.Child<ZoopAnimation>(go, "popup", 0).gameObject)
					.Set("positiveGroup", go => DevScenes.Child<RectTransform>(go, "positiveGroup", 0).gameObject).Set("negativeGroup", go => DevScenes.Child<RectTransform>(go, "negativeGroup", 0).gameObject)
					.Set("zoopTarget", go => go.GetComponent<StatusEffectsHelpPopup>().popup),
				new Entry("StatusEffectsHelpButton", "RectTransform", "Image", "Button", "PlaySFXButton").Set("buttonType", _ => AudioManager.ButtonType.GENERIC).Shows("StatusEffectsHelpPopup"),
				new Entry("DevPanel1", "DevPanel1").Wire("addUnitBtn", "addUnitBtnPressed"), new Entry("DevBattleInputCheat", "DevBattleInputCheat"),
				new Entry("BattleOptionsButton", "RectTransform", "Image", "Button").Shows("BattleUIManager/battleOptionsMenu") } },
			{ "PostBattleClear", new[] { new Entry("PostBattleClearManager", "PostBattleClearManager") } },
			{ "BattleTester", new[] { new Entry("BattleTesterSceneManager", "BattleTesterSceneManager").With("loadingManagerPrefab", "LoadingManager") } },
			{ "CustomSettings", new[] { new Entry("SettingsSceneManager", "SettingsSceneManager") } },
			{ "ConnectionScene", new[] { new Entry("ConnectionSceneManager", "ConnectionSceneManager") } },
			{ "TestBattleSetup", new Entry[0] },
			{ "MainMenu", new[] { new Entry("MainMenuManager", "MainMenuManager") } },
			// dev scenes
			{ "DevStart", new[] { new Entry("DevStartManager", "DevStartManager").With("loadingManager", "LoadingManager"), new Entry("DevTutorialProgress", "DevTutorialProgress") } },
			{ "AudioTest", new[] { new Entry("AudioTestManager", "AudioTestManager") } },
			{ "BattleTextTester", new[] { new Entry("BattleTextTester", "BattleTextTester") } },
			{ "CameraRailTester", new[] { new Entry("CameraRailTester", "Camera", "CameraRailTester"), DevScenes.Map, new Entry("ScreenBoundingBox", "ScreenBoundingBox") } },
			{ "MovementTester", new[] { new Entry("MovementTester", "MovementTester", "SnapToGround") } },
			{ "StatusEffectTester", new[] { new Entry("StatusEffectTester", "StatusEffectTester", "Pulse").Set("m_Effects", DevScenes.StatusMaterials).Set("m_Tester", go => DevScenes.Child<MeshRenderer>(go, "Tester", 0).gameObject)
				.Set("m_FadeTarget", go => new FadeBehaviour.FadeTarget(go.GetComponentInChildren<MeshRenderer>(true), 0, FadeBehaviour.DEFAULT_FADE_SHADER)) } },
			{ "TestActionScene", new[] { new Entry("TestActionSceneManager", "TestActionSceneManager"), new Entry("ActionBasicAddon", "ActionBasicAddon", "Zinger") } },
			{ "UIAnimatorTest", new[] { new Entry("UIAnimatorTest", "UIAnimatorTest").Set("m_AnimationHandlers", DevScenes.UIAnimations) } },
			{ "AnimReplacementTester", new[] { new Entry("AnimReplacementTester", "AnimReplacementTester") } },
			{ "IntroTest", new[] { new Entry("MasterAudio", "DarkTonic.MasterAudio.MasterAudio"), new Entry("IntroManager", "IntroManager"),
				new Entry("IntroTestManager", "IntroTestManager").Set("m_TestButtonSample", go => DevScenes.ButtonSample(go, "Intros")).Set("m_TestIntros", DevScenes.IntroTests).Set("m_TestCharacters", DevScenes.Heroes) } },
			{ "ActionHistoryManager", new[] { new Entry("ActionHistoryManager", "ActionHistoryManager").Set("m_CharacterButtonSample", go => DevScenes.ButtonSample(go, "Characters").transform), new Entry("Hero", "ActionStateHandler") } },
			{ "LoadMapFromBundle", new[] { new Entry("LoadMapFromBundle", "LoadMapFromBundle").Set("m_MapBundlePath", _ => DevScenes.MapBundle).Set("m_MapPrefabName", _ => DevScenes.Map.Name) } },
			{ "MapTestHack", new[] { new Entry("MapTestHack", "MapTestHack").Set("on", _ => true).Set("testABPath", _ => "map_test") } },
			{ "SpeedSim", new[] { new Entry("SpeedSim", "SpeedSim").Set("turns", _ => 12).Set("people", DevScenes.People) } },
			{ "SpeedSim2", new[] { new Entry("SpeedSim2", "SpeedSim2").Set("turns", _ => 12).Set("people", DevScenes.People2) } },
		};

		// Inspector arrays ("Type.field" -> entries): the sizes the code's constants name
		// (subMenu_HeroPicker.MAX_UNITS, submenu_sideQuestTeamSelect.MAX_UNITS, the four skills a hero has).
		public static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int> {
			{ "BattleUIManager.playerCharacterUIHandlers", 4 },
			{ "BattleUIManager.opponentCharacterUIHandlers", 4 },
			{ "SkillSelectionPanelBehaviour.mSkillButtons", 4 },
			{ "menu_BattleTester.heroSlots", 4 },
			{ "SubMenu_PvpTeamSelect.m_PlayerUnits", SubMenu_PvpTeamSelect.MAX_UNITS },
			{ "SubMenu_PvpTeamSelect.m_EnemyUnits", 4 },
			{ "MapHeroWindows.m_Windows", 4 },
			{ "submenu_sideQuestTeamSelect.m_PlayerUnits", submenu_sideQuestTeamSelect.MAX_UNITS },
			{ "subMenu_HeroPicker.m_PlayerUnits", subMenu_HeroPicker.MAX_UNITS },
			{ "RewardSequencePVE.m_HeroXPBars", 4 },
			{ "SideQuestFrame.slotHero", 6 },
			{ "SideQuestListItem.slotData", 6 },
			{ "menu_Shop.heroDealItems", 3 }, { "menu_Shop.categoryToggles", 4 }, { "menu_Shop.selectionImages", 4 }, { "menu_ShopBuyConfirmHeroes.imageRefRarity", 5 },
			{ "ScaleBounce.m_TargetTransforms", 4 }, { "menu_Map.m_DifficultyButtons", DB.BattleDB.DIFFICULTY_COUNT },
			{ "subMenu_SummonResult.m_SkillBoxes", 3 }, { "listItem_Unit.m_RankIconImages", 4 }, { "listItem_Unit.m_GreyscaleMats", 2 },
		};

		// Sub-screens: fields whose object stands under its owner, inactive until the code shows it.
		public static readonly string[] SubScreens = {
			"menu_SideQuests.teamSelectGO", "menu_SideQuests.progressGO", "menu_SideQuests.questListGO",
			"PopupManager.m_GenericPopup", "PopupManager.m_StoryPopup", "LoginManager.m_MenuAccountError3",
			"menu_Shop.menuConfirmBuy", "menu_Shop.menuBuyFail", "menu_Shop.menuOOR", "menu_Shop.menuConfrmHeroes", "menu_Shop.potentialSummonsMenu",
			"menu_HeroSummoner.m_SummonResult", "subMenu_HeroSkills.m_SkillInfo",
			"IntroManager.m_BattleHUD", "DevTutorialProgress.m_DevPanel", "IntroTutorialOverlay.skipButton", "IntroTutorialOverlay.overlayButton",
			"menu_Map.m_HeroPicker", "menu_EventChallenge.m_HeroPicker", "menu_Map.m_QuickLoot", "MapMissionPicker.m_SelectedMission", "MapMissionPanel.m_UnlockFX",
			"menu_Pvp.mainWindow", "menu_Pvp.subMenuTournamentEnd", "menu_Pvp.submenuPvpTournyRewards", "menu_Pvp.toolTipTrophies", "menu_Pvp.toolTipTourny", "menu_Pvp.toolTipArenaChest",
			"BattleUIManager.battleOptionsMenu", "TeamPanel.closeSkillInfoPopup", "RewardSequencePVP2.m_OkayButton", "SubMenu_QuickLoot.m_TapToClose", "menu_ShopOOR.buttLeft",
			"subMenu_HeroPicker.m_OpponentPropertiesPanel", "OpponentPropertiesPanel.m_PropertyToolTip",
		};

		// The arena's animation events and buttons wherever their owner is made (the inspector's
		// wiring: "Type.field" -> a public method of Type), the result screen (a root of the battle
		// scene of its own) and the list item prefabs.
		public static readonly Dictionary<string, string> Events = new Dictionary<string, string> {
			{ "menu_Pvp.gauntletChestAnimation", "InitializeRewardsSequenceEvent" },
			{ "subMenu_TournamentEnd.collectRewardsButton", "ButtonCollectRewards" }, { "subMenu_TournamentEnd.chestAnimationSequence", "PlayRewardSequence" },
			{ "SubMenu_PvpTeamSelect.m_StartGameButton", "StartBattle" }, { "SubMenu_PvpTeamSelect.m_NewEnemyButton", "ButtonNewOpponent" },
			{ "RewardSequencePVP2.m_VictorySpawnSequence", "UpdateValuesEvent" }, { "RewardSequencePVP2.m_DefeatSpawnSequence", "UpdateValuesEvent" },
			{ "RewardSequencePVP2.m_VictoryDespawnSequence", "SequenceEndEvent" }, { "RewardSequencePVP2.m_DefeatDespawnSequence", "SequenceEndEvent" },
			{ "menu_Shop.categoryToggles", "ButtonTabClicked {1}" }, { "menu_ShopBuyConfirm.m_ButtonBuy", "ButtonOk" }, { "menu_ShopBuyConfirm.m_ButtonClose1", "CloseMenu" },
			{ "menu_ShopBuyConfirm.m_ButtonClose2", "CloseMenu" }, { "menu_ShopBuyConfirmHeroes.buttonBuy", "ButtonBuyConfirm" }, { "menu_ShopPackPreview.m_ButtBuy", "Button_Buy" },
			{ "subMenu_SummonResult.m_CloseButton", "CloseMenu" }, { "subMenu_SummonResult.m_BackgroupCloseButon", "CloseMenu" }, { "SkillInfoPopup.m_Button", "ButtonUpgrade" },
			{ "RewardSequencePVP2.m_OkayButton", "ButtonOkay" }, { "submenu_sideQuestTeamSelect.m_StartGameButton", "FightButtonClicked" }, { "menu_BattleTester.heroSlots", "SelectHero {0}" },
			{ "TeamPanel.closeSkillInfoPopup", "ButtonHideMoreInfo" }, { "SubMenu_QuickLoot.m_TapToClose", "ButtonTapToClose" }, { "BattleUIManager.tapoutsideDetector", "TappedOutside" }, { "menu_ShopOOR.buttLeft", "ButtonBuyMissing" }, { "RewardSequenceScreen.skipButton", "SkipButtonPressed" },
		};
		/// <summary>
		/// Same "Type.field" form as the tables above; its one entry names a field of
		/// BattleUIManager, which the Battle scene lists as its first root.
		/// </summary>
		public static readonly string[] Roots = { "BattleUIManager.rewardSequencePVP" };
		// Buttons wired to handlers whose code names no field for them: component type -> its handlers
		// ("Method" or "Method arg"), each a button under the component's object named for it.
		public static readonly Dictionary<string, string[]> Buttons = new Dictionary<string, string[]> {
			{ "menu_ShopPackPreview", new[] { "CloseMenu" } },
			{ "VillageManager", new[] { "ButtonOptions", "ButtonOptions02", "ButtonMail", "ButtonChangeAccountName", "ButtonShopCurrencies 1", "ButtonShopCurrencies 2", "ButtonContextualBack", "ButtonAwakening" } },
			{ "listItem_Shop", new[] { "Button_buy" } }, { "Shop_HeroDealItem", new[] { "ButtonSelected" } }, { "subMenu_ShopPacksScroller", new[] { "ButtonNext", "ButtonPrevious" } },
			{ "menu_ShopBuyFailed", new[] { "ButtonRetryPurchase", "ButtonContactSupport", "CloseMenu" } }, { "submenu_ShopPotentialSummons", new[] { "ButtonClose" } },
			{ "subMenu_SummonResult", new[] { "Button_OpenSkills" } }, { "SkillInfoPopup", new[] { "ButtonClose" } }, { "listItem_TrackerBadge", new[] { "ButtonPressed" } },
			{ "menu_Map", new[] { "CloseMenu" } }, { "menu_HeroGrid", new[] { "CloseMenu" } }, { "menu_HeroCollections", new[] { "ButtonClose" } }, { "menu_HeroSummoner", new[] { "ButtonBack", "KeyDropped" } },
			{ "menu_Shop", new[] { "CloseMenu" } }, { "menu_DailyGoals", new[] { "ButtonClose" } }, { "menu_DailyRewards", new[] { "ButtonClose" } }, { "menu_Mail", new[] { "ButtonClose" } },
			{ "GameMenu", new[] { "CloseMenu" } }, { "menu_ShopBuyConfirmHeroes", new[] { "CloseMenu" } }, { "menu_UserLevelPopup", new[] { "ButtonClose" } },
			{ "submenu_sideQuestTeamSelect", new[] { "ButtonAutoTeam", "RewardInfoClicked" } }, { "SideQuestListItem", new[] { "RewardChestClicked" } },
			{ "menu_Pvp", new[] { "CloseMenu", "ButtonOpenToolTipTrophy", "ButtonOpenToolTipTournament", "ButtonOpenToolTipArenaChest", "ShowTournamentRewards" } },
			{ "ToolTipAnimated", new[] { "CloseMenu" } }, { "subMenu_PvpTournamentRewards", new[] { "ButtonClose" } }, { "subMenu_TournamentEnd", new[] { "ButtonClose" } },
			{ "menu_PvpLeaderboard", new[] { "CloseMenu" } }, { "menu_PvpBattleLogs", new[] { "CloseMenu" } }, { "menu_PvpBattleStats", new[] { "CloseMenu" } }, { "menu_PvpVersusMenu", new[] { "CloseMenu" } },
			{ "menu_BattleOptions", new[] { "ToggleAutoBattle", "ButtonFlee", "CloseMenu" } }, { "TeamPanel", new[] { "ButtonShowMoreInfo" } },
			{ "DevStartManager", new[] { "startGame", "testBattlePressed", "BattleTesterButton", "ButtonForceQuality 0", "ButtonForceQuality 1", "ButtonForceQuality 2", "ButtonFrameRateCounter" } },
			{ "menu_BattleTester", new[] { "ButtonFight" } }, { "SpeedSim", new[] { "RunSim" } }, { "SpeedSim2", new[] { "RunSim" } },
			{ "SettingsSceneManager", new[] { "startGame", "testBattlePressed" } }, { "StartSceneManager", new[] { "startBattlePressed" } }, { "MainMenuCanvasManager", new[] { "ButtonFindMatch", "ButtonQuit" } },
			{ "menu_ShopOOR", new[] { "ButtonGotoShop", "CloseMenu" } }, { "DevTutorialProgress", new[] { "OpenDevPanel" } },
			{ "LocationCarousel", new[] { "ButtonPrevious", "ButtonNext" } }, { "menu_EventChallenge", new[] { "ButtonClose" } }, { "OpponentPropertiesPanel", new[] { "ButtonProperties" } },
		};
		/// <summary>
		/// Maps "Type.field" to a prefab name, like Entry.With but for wherever the owning type is
		/// made; each name here is a key of Prefabs below, and two fields share
		/// listItem_PvpLeaderboardEnd. A key may also recur across tables, each adding its own
		/// part: RewardSequencePVP2.m_OkayButton is both a sub-screen and wired to ButtonOkay.
		/// </summary>
		public static readonly Dictionary<string, string> FieldPrefabs = new Dictionary<string, string> {
			{ "menu_PvpLeaderboard.leaderboardUserPrefab", "listItem_PvpLeaderboardEnd" }, { "subMenu_TournamentEnd.leaderboardUserPrefab", "listItem_PvpLeaderboardEnd" },
			{ "RewardCurrency.m_FinishedEffectPrefab", "FX_CurrencyFinished" },
		};

		// Parts of the unwritten prefabs: the object in "Type.field", wherever its owner is made, also
		// holds these components (with the entry's field values).
		public static readonly Dictionary<string, Entry> Parts = new Dictionary<string, Entry> {
			{ "VillageManager.m_ButtonArena", new Entry("m_ButtonArena", "PlayerLevelUnlock").Set("feature", _ => "pvp") },
			{ "VillageManager.m_ButtonQuests", new Entry("m_ButtonQuests", "PlayerLevelUnlock").Set("feature", _ => "side quests") },
			{ "MapDifficultyButton.button", new Entry("button", "PlaySFXButton").Set("buttonType", _ => AudioManager.ButtonType.TABSWITCH) },
			{ "MapMissionPanel.m_UnlockFX", new Entry("m_UnlockFX", "SpawnFXBehaviour") },
			{ "subMenu_SummonResult.m_RarityBanner", new Entry("m_RarityBanner", "RarityBanner").Set("m_BannerImage", go => go.GetComponent<UnityEngine.UI.Image>()) },
			{ "submenu_ShopPotentialSummons.m_ListParent", new Entry("m_ListParent", "SummonSrollList") },
			// the hero picker's opponent properties panel; its tooltip under the name the pre-Caernholme tutorial finds it by
			{ "subMenu_HeroPicker.m_OpponentPropertiesPanel", new Entry("m_OpponentPropertiesPanel", "OpponentPropertiesPanel").Set("m_PropertyToolTip", go => Hub.Named(go.GetComponent<OpponentPropertiesPanel>().m_PropertyToolTip, "PropertyToolTip")) },
			{ "StatusEffectsHelpPopup.lightRow", new Entry("lightRow", "StatusEffectsHelpItem") }, { "StatusEffectsHelpPopup.darkRow", new Entry("darkRow", "StatusEffectsHelpItem") },
		};

		// Prefabs built anew at each load, as their values read the game's state (the options' toggles, the saved sound settings).
		public static readonly string[] Rebuilt = { "Menu_Options" };

		// Fields the code loads itself when they are null (menu_Shop.Setup opens the pack preview, playSmoke the smoke).
		public static readonly string[] LeftUnset = { "menu_Shop.menuShopPackPreview", "PetEquip.smokeSkeletonGraphic" };

		// Fields whose object sits in a panel, as the code's transform.parent and SetActive calls
		// expect: the owner's GameObject field that names the panel, or null for a panel of its own.
		public static readonly Dictionary<string, string> InPanel = new Dictionary<string, string> {
			{ "BattleUIManager.progressText", null }, { "BattleUIManager.tapoutsideDetector", null }, { "RewardSequenceScreen.skipButton", null }, { "MapHeroPanel.m_HeroPower", null }, { "RewardSequencePVP.txtEnemyRank", null },
			{ "SubMenu_PvpTeamSelect.m_NewEnemyButton", "m_NewEnemyButtonFrame" }, { "SubMenu_PvpTeamSelect.m_NewEnemyCost", "m_NewEnemyButtonFrame" },
			{ "IntroTestManager.m_TestButtonSample", null }, { "IntroTutorialOverlay.arrowGeneralTextBox", "arrowGeneral" }, { "IntroTutorialOverlay.arrowGeneralText", "arrowGeneralTextBox" },
			{ "IntroTutorialOverlay.zoopUseAoeTextHead", "zoopUseAoe" }, { "IntroTutorialOverlay.zoopUseAoeTextBody", "zoopUseAoe" }, { "DevTutorialProgress.m_DevProgressInputField", "m_DevPanel" }, { "BattleUIManager.battleLostPanelButton", "battleLostPanel" }, { "SubMenu_QuickLoot.m_ScrollingPanelParent", null },
			{ "SkillToolTipBehaviour.skillNameText", "boxTransform" }, { "SkillToolTipBehaviour.skillDescriptionText", "boxTransform" }, { "SkillToolTipBehaviour.skillCooldownText", "boxTransform" },
			{ "SkillToolTipBehaviour.iconCircle", "boxTransform" }, { "SkillToolTipBehaviour.icon", "boxTransform" }, { "StatusEffectsHelpPopup.lightRow", "positiveGroup" }, { "StatusEffectsHelpPopup.darkRow", "negativeGroup" },
			{ "GenericPopup.m_OkayButton", "m_OkayButtonParent" }, { "GenericPopup.m_OkayText", "m_OkayButtonParent" },
			{ "GenericPopup.m_YesButton", "m_YesButtonParent" }, { "GenericPopup.m_YesText", "m_YesButtonParent" },
			{ "GenericPopup.m_NoButton", "m_NoButtonParent" }, { "GenericPopup.m_NoText", "m_NoButtonParent" },
			{ "menu_SideQuests.QuestFrameSpawn", "progressGO" }, { "menu_SideQuests.QuestListItemSpawn", "questListGO" },
			{ "menu_SideQuests.refreshQuestButton", "questListGO" }, { "menu_SideQuests.refreshTimeText", "refreshTimeGO" },
			{ "SideQuestFrame.questTitleText", "inProgress" }, { "SideQuestFrame.timeLeftText", "inProgress" }, { "SideQuestFrame.speedUpButton", "inProgress" },
			{ "SideQuestFrame.speedUpCostText", "inProgress" }, { "SideQuestFrame.progressBarButton", "inProgress" }, { "SideQuestFrame.rewardChestButton", "inProgress" },
			{ "SideQuestFrame.failedButton", "failed" }, { "SideQuestFrame.openChestButton", "ready" }, { "SideQuestFrame.chestImage", "ready" },
			{ "SideQuestFrame.pickQuestButton", "empty" }, { "SideQuestFrame.levelUnlockText", "locked" }, { "OpponentPropertiesPanel.m_PropertiesText", "m_PropertyToolTip" },
		};

		// Prefab name -> its components.
		public static readonly Dictionary<string, Entry> Prefabs = new Dictionary<string, Entry> {
			{ "IntroTutorialManager", new Entry("IntroTutorialManager", "IntroTutorialOverlay", "IntroTutorialManager").Set("overlay", go => go.GetComponent<IntroTutorialOverlay>()).Wire("overlayButton", "ButtonOverlayPressed") },
			{ "LoadingManager", new Entry("LoadingManager", "LoadingManager", "UnityEngine.EventSystems.EventSystem", "DragCorrector") },
			{ "ELog", new Entry("ELog", "ELog") },
			{ "PopupCanvas", new Entry("PopupCanvas", "Canvas", "PopupManager", "DumbScriptToFixADumbThing") },
			{ "MasterAudio", new Entry("MasterAudio", "DarkTonic.MasterAudio.MasterAudio") },
			{ "LanguageSourceMain", new Entry("LanguageSourceMain", "I2.Loc.LanguageSource") },
			{ "MainMenu Canvas", new Entry("MainMenu Canvas", "Canvas", "MainMenuCanvasManager") },
			{ "Map_Test", DevScenes.Map },
			// the village's menus: each VillageManager.MenuType name -> its menu class
			{ "Menu_HeroSummoner", new Entry("Menu_HeroSummoner", "menu_HeroSummoner") },
			{ "Menu_HeroCollection", new Entry("Menu_HeroCollection", "menu_HeroCollections").Wire("m_ButtonRankup", "ButtonRankup") },
			{ "Menu_HeroVault", new Entry("Menu_HeroVault", "GameMenu") },
			{ "Menu_Options", new Entry("Menu_Options", "GameMenu").Holds(Hub.AudioToggle("SetMusicEnabled", () => AudioManager.Instance.IsMusicEnabled()), Hub.AudioToggle("SetSFXEnabled", () => AudioManager.Instance.IsSFXEnabled())) },
			{ "Menu_Options02", new Entry("Menu_Options02", "GameMenu") },
			{ "Menu_Shop", new Entry("Menu_Shop", "menu_Shop").Wire("menuConfirmBuy.m_ButtKeyInfo", "ButtonKeyInfo").Set("panelItems", Hub.Panel("Panel_ShopList")).Holds(new Entry("Menu_ShopBuySuccess", "menu_ShopBuySuccess").Inactive()) },
			{ "Menu_Mine", new Entry("Menu_Mine", "GameMenu") },
			{ "Menu_UserLevelPopup", new Entry("Menu_UserLevelPopup", "menu_UserLevelPopup") },
			{ "Menu_Pvp", new Entry("Menu_Pvp", "menu_Pvp", "FindMatchManager").Wire("fightButton", "StartMatchmaking").Wire("battleLogsButton", "ShowBattleLogs").Wire("leaderboardButton", "ShowLeaderboard").Wire("gauntletChestButton", "ButtonGauntletChest") },
			{ "Menu_PvpMatchFound", new Entry("Menu_PvpMatchFound", "menu_PvpMatchFound") },
			{ "Menu_PvpMatchFoundOLD", new Entry("Menu_PvpMatchFoundOLD", "GameMenu") },
			{ "Menu_PvpBattleLogs", new Entry("Menu_PvpBattleLogs", "menu_PvpBattleLogs") },
			{ "Menu_PvpBattleStats", new Entry("Menu_PvpBattleStats", "menu_PvpBattleStats") },
			{ "Menu_PvpLeaderboard", new Entry("Menu_PvpLeaderboard", "menu_PvpLeaderboard") },
			{ "Menu_HeroGrid", new Entry("Menu_HeroGrid", "menu_HeroGrid") },
			{ "Menu_Map", new Entry("Menu_Map", "menu_Map").Wire("m_FightButton", "ButtonFight").Wire("m_QuickLootButton", "ButtonQuickLoot") },
			{ "Menu_Mail", new Entry("Menu_Mail", "menu_Mail") },
			{ "Menu_DailyQuests", new Entry("Menu_DailyQuests", "menu_DailyGoals") },
			{ "Menu_AccountName", new Entry("Menu_AccountName", "menu_AccountName").Wire("buttClose", "CloseMenu").Wire("txtInputName.onValueChanged", "InputChanged").Wire("txtInputName.onEndEdit", "InputDone").Wire("buttSave", "ButtonSave") },
			{ "Menu_EventChallenge", new Entry("Menu_EventChallenge", "menu_EventChallenge") },
			{ "Menu_DailyRewards", new Entry("Menu_DailyRewards", "menu_DailyRewards").Wire("m_ButtonClaim", "ButtonClaim") },
			{ "Menu_ReceiveRewards", new Entry("Menu_ReceiveRewards", "GameMenu") },
			{ "Menu_IAPOffer", new Entry("Menu_IAPOffer", "GameMenu") },
			{ "Menu_ShowRewards", new Entry("Menu_ShowRewards", "menu_ShowRewards") },
			{ "Menu_ShopPackPreview", new Entry("Menu_ShopPackPreview", "menu_ShopPackPreview") },
			{ "menu_SideQuests", new Entry("menu_SideQuests", "menu_SideQuests").With("questFramePrefab", "questFramePrefab").Wire("backButton", "ClickBackButton") },
			{ "questFramePrefab", new Entry("questFramePrefab", "SideQuestFrame").Wire("pickQuestButton", "PickQuestClicked").Wire("speedUpButton", "SpeedUpClicked").Wire("openChestButton", "OpenChestClicked").Wire("failedButton", "FailedClicked").Wire("rewardChestButton", "RewardChestClicked") },
			{ "Menu_OutOfPVEStamina", new Entry("Menu_OutOfPVEStamina", "menu_ShopOOR") },
			{ "menu_PvpVersusMenu", new Entry("menu_PvpVersusMenu", "menu_PvpVersusMenu") },
			{ "Menu_OutOfCoins", new Entry("Menu_OutOfCoins", "menu_ShopOOR") },
			{ "Menu_OutOfCrowns", new Entry("Menu_OutOfCrowns", "menu_ShopOOR") },
			{ "Menu_OutOfKitsuneChips", new Entry("Menu_OutOfKitsuneChips", "menu_ShopOOR") },
			{ "Menu_RewardSequence", new Entry("Menu_RewardSequence", "RewardSequenceScreen").Wire("backgroundButton", "BackgroundButtonPressed") },
			// list items the code loads by name
			{ "listItem_Unit", new Entry("listItem_Unit", "listItem_Unit", "Core.UI.ButtonBehaviour", "PetEquip") },
			{ "listItem_Skill", new Entry("listItem_Skill", "RectTransform", "listItem_Skill") },
			{ "listItem_PvpBattleLog", new Entry("listItem_PvpBattleLog", "RectTransform", "listItem_PvpBattleLog") },
			{ "listItem_PvpMainHorizontalReward", new Entry("listItem_PvpMainHorizontalReward", "listItem_PvpMainHorizontalReward") },
			{ "listItem_PvpLeaderboardEnd", new Entry("listItem_PvpLeaderboardEnd", "listItem_PvpLeaderboardEnd") },
			// effects the code loads by name or holds in a prefab field
			{ "UI_PetUpgrade", new Entry("UI_PetUpgrade", "Spine.Unity.SkeletonGraphic") },
			{ "FX_CurrencyFinished", new Entry("FX_CurrencyFinished", "PlaySFX").Set("audioEvent", _ => "ui_shop_newitems_crowns") },
		};
	}
}
