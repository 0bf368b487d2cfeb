// The scene table and the prefab table: what each unwritten scene and prefab holds.
using System.Collections.Generic;

namespace Host {
	public class Entry {
		public string Name;
		public string[] Components;
		// field name -> prefab name, for inspector fields that must hold a real prefab
		public Dictionary<string, string> Prefabs = new Dictionary<string, string>();
		public Entry(string name, params string[] components) { Name = name; Components = components; }
		public Entry With(string field, string prefab) { Prefabs[field] = prefab; return this; }
	}

	public static class Tables {
		// Scene name -> its root objects.
		public static readonly Dictionary<string, Entry[]> Scenes = new Dictionary<string, Entry[]> {
			{ "real_start_scene", new[] { new Entry("RealStartSceneManager", "RealStartSceneManager").With("elogPrefab", "ELog").With("loadingManagerPrefab", "LoadingManager") } },
			{ "StartScene", new[] { new Entry("StartSceneManager", "StartSceneManager").With("introTutorialPrefab", "IntroTutorialManager").With("loadingManager", "LoadingManager") } },
			{ "SocialAccountCheck", new[] { new Entry("SocialAccountCheckSceneManager", "SocialAccountCheckSceneManager") } },
			{ "LoginScene", new[] { new Entry("LoginManager", "LoginManager") } },
			{ "Village", new[] { new Entry("VillageManager", "VillageManager") } },
			{ "PreBattleClear", new[] { new Entry("PreBattleClearManager", "PreBattleClearManager") } },
			{ "Battle", new[] { new Entry("BattleUIManager", "BattleUIManager") } },
			{ "PostBattleClear", new[] { new Entry("PostBattleClearManager", "PostBattleClearManager") } },
			{ "BattleTester", new[] { new Entry("BattleTesterSceneManager", "BattleTesterSceneManager") } },
			{ "CustomSettings", new[] { new Entry("SettingsSceneManager", "SettingsSceneManager") } },
			{ "ConnectionScene", new[] { new Entry("ConnectionSceneManager", "ConnectionSceneManager") } },
			{ "TestBattleSetup", new[] { new Entry("InitDummyBattle", "InitDummyBattle") } },
			{ "MainMenu", new[] { new Entry("MainMenuManager", "MainMenuManager") } },
			// dev scenes
			{ "DevStart", new[] { new Entry("DevStartManager", "DevStartManager") } },
			{ "AudioTest", new[] { new Entry("AudioTestManager", "AudioTestManager") } },
			{ "BattleTextTester", new[] { new Entry("BattleTextTester", "BattleTextTester") } },
			{ "CameraRailTester", new[] { new Entry("CameraRailTester", "CameraRailTester") } },
			{ "MovementTester", new[] { new Entry("MovementTester", "MovementTester") } },
			{ "StatusEffectTester", new[] { new Entry("StatusEffectTester", "StatusEffectTester") } },
			{ "TestActionScene", new[] { new Entry("TestActionSceneManager", "TestActionSceneManager") } },
			{ "UIAnimatorTest", new[] { new Entry("UIAnimatorTest", "UIAnimatorTest") } },
			{ "AnimReplacementTester", new[] { new Entry("AnimReplacementTester", "AnimReplacementTester") } },
			{ "IntroTest", new[] { new Entry("IntroTestManager", "IntroTestManager") } },
		};

		// Prefab name -> its components.
		public static readonly Dictionary<string, Entry> Prefabs = new Dictionary<string, Entry> {
			{ "IntroTutorialManager", new Entry("IntroTutorialManager", "IntroTutorialManager") },
			{ "LoadingManager", new Entry("LoadingManager", "LoadingManager") },
			{ "ELog", new Entry("ELog", "ELog") },
			{ "MasterAudio", new Entry("MasterAudio", "DarkTonic.MasterAudio.MasterAudio") },
			{ "LanguageSourceMain", new Entry("LanguageSourceMain", "I2.Loc.LanguageSource") },
		};
	}
}
