/*
 * Battle and village story scenes are loaded on first use from the "StoryDB" asset into a static
 * list, and Reset clears it. Lookups match a story by battle, wave group and spawn timing (spawnOn
 * compared against storyType values), and most also check the current user's show and hide keys.
 * During the intro tutorial, stories queued by IntroTutorialManager are checked before the asset
 * data, and GetStoryEntry removes a queued story when it returns it. DoTutorialStoryIfNotDone ties
 * a battle's win key to the story hidden by that key and opens it in a popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DB
{
	public class StoryDB
	{
		[System.Serializable]
		public class BattleStory
		{
			public int ID;
			public int battleID;
			public int group;
			public int spawnOn;
			public int showKey;
			public int hideKey;
			public BattleStoryEntry[] storyEntry;

			public BattleStory(int ID, int battleID, int group, int spawnOn, int showKey, int hideKey, BattleStoryEntry[] storyEntry)
			{
				this.ID = ID;
				this.battleID = battleID;
				this.group = group;
				this.storyEntry = storyEntry;
				this.spawnOn = spawnOn;
				this.showKey = showKey;
				this.hideKey = hideKey;
			}

			/// <summary>
			/// Passes when there is no current user. Otherwise showKey must be 0 or owned, and
			/// hideKey must not be owned; for example, showKey 0 and hideKey 7 pass until the user
			/// gains key 7.
			/// </summary>
			public bool ValidateKeys()
			{
				if (BlitzHelper.currentUser == null)
					return true;

				return (BlitzHelper.currentUser.keys.ContainsKey(showKey) || showKey == 0)
					&& !BlitzHelper.currentUser.keys.ContainsKey(hideKey);
			}
		}

		[System.Serializable]
		public class BattleStoryEntry
		{
			public enum PopupOrientation
			{
				BottomLeft = 0,
				BottomRight = 1,
				UpperLeft = 2,
				UpperRight = 3,
				Center = 4,
			}

			public PopupOrientation popupOrientation;
			public int group;
			public int avatarID;
			public int darkBGEnabled;
			public int order;
			public string txt;
			public string bgID;
			public string floatingImage;
			public string focusObject;
			/// <summary>
			/// Defaults that apply when the deserialized data leaves these fields out.
			/// </summary>
			public int orientation = -1;
			public float focusScale = 1f;
		}

		public enum storyType
		{
			battleBefore = 0,
			battleAfter = 1,
			villageWorldMap = 2,
		}

		static private List<BattleStory> s_BattleStorys;
		public static readonly string s_UnitAvatarsPath = "Sprites/StoryAvatars/";
		public static readonly string s_BackgroundsPath = "Sprites/StoryBGs/";

		public static void Reset()
		{
			s_BattleStorys = null;
		}

		public static void InitFromEditor()
		{
		}

		public static void Init()
		{
			TextAsset localResourcesFile = DBFileHelper.TestLoadFromAB("StoryDB");
			ObjectSerializer<List<BattleStory>> serializer = new ObjectSerializer<List<BattleStory>>();
			s_BattleStorys = serializer.GetSerializedObjectFromTextAsset(localResourcesFile);
		}

		private static void InitFromJSON()
		{
		}

		public static List<BattleStory> GetAllCutscenes()
		{
			if (s_BattleStorys == null)
				Init ();

			List<BattleStory> ret = new List<BattleStory>();
			foreach (var story in s_BattleStorys)
			{
				if (story.spawnOn == (int)storyType.villageWorldMap) {
					ret.Add(story);
				}
			}

			return ret;
		}

		/// <summary>
		/// Returns the first story whose spawnOn equals st, whose keys pass and which has entries,
		/// or null when no user is logged in.
		/// </summary>
		public static BattleStory CheckForVillageStory(storyType st)
		{
			if (s_BattleStorys == null)
				Init ();

			foreach (var story in s_BattleStorys)
			{
				if (BlitzHelper.currentUser != null && story.spawnOn == (int)st && story.ValidateKeys() && story.storyEntry != null) {
					return story;
				}
			}

			return null;
		}

		public static bool BattleWaveHasPreCutscene(int battleID, int group, int beforeAfter)
		{
			if (s_BattleStorys == null)
				Init ();

			// Queued tutorial stories are matched without a key check, while asset stories below
			// must also pass ValidateKeys.
			if (IntroTutorialManager.isTutorial)
			{
				foreach (var story in IntroTutorialManager.queuedBattleStories)
				{
					if (story.battleID == battleID && story.group == group && story.spawnOn == beforeAfter && story.storyEntry != null) {
						return true;
					}
				}
			}

			foreach (var story in s_BattleStorys)
			{
				if (story.battleID == battleID && story.group == group && story.spawnOn == beforeAfter && story.storyEntry != null && story.ValidateKeys()) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Unlike BattleWaveHasPreCutscene, this lookup checks neither keys nor whether storyEntry
		/// is null.
		/// </summary>
		public static BattleStory GetStoryEntry(int battleID, int group, int beforeAfter)
		{
			if (s_BattleStorys == null)
				Init ();

			if (IntroTutorialManager.isTutorial)
			{
				BattleStory queued = null;
				foreach (var story in IntroTutorialManager.queuedBattleStories)
				{
					if (story.battleID == battleID && story.group == group && story.spawnOn == beforeAfter) {
						queued = story;
						break;
					}
				}

				if (queued != null)
				{
					// A queued tutorial story is used once: it is removed here, so a second call
					// for the same wave falls back to the asset stories.
					IntroTutorialManager.queuedBattleStories.Remove(queued);
					return queued;
				}
			}

			foreach (var story in s_BattleStorys)
			{
				if (story.battleID == battleID && story.group == group && story.spawnOn == beforeAfter) {
					return story;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns true only when a popup was opened, and onComplete then runs when the popup
		/// finishes. In every other case onComplete runs at once and false is returned: the battle
		/// name is unknown, the user already has the battle's win key, or no story is hidden by
		/// that key.
		/// </summary>
		public static bool DoTutorialStoryIfNotDone(string name, System.Action onComplete = null)
		{
			if (s_BattleStorys == null)
				Init ();

			BattleDB.BattleDBItem battle = BattleDB.GetBattleByName(name);
			if (battle == null)
			{
				if (onComplete != null)
					onComplete();
				return false;
			}

			int winKey = battle.winKey;
			if (BlitzHelper.currentUser.keys.ContainsKey(winKey))
			{
				if (onComplete != null)
					onComplete();
				return false;
			}

			BattleStory found = null;
			foreach (var story in s_BattleStorys)
			{
				// The tutorial story for a battle is the first one whose hideKey is the battle's
				// win key, so winning the battle also hides its story.
				if (story.hideKey == winKey) {
					found = story;
					break;
				}
			}

			if (found == null)
			{
				if (onComplete != null)
					onComplete();
				return false;
			}

			PopupManager.Instance().NewStoryPopup(found, new UnityAction(() =>
			{
				if (onComplete != null)
					onComplete();
			}));

			return true;
		}
	}
}
