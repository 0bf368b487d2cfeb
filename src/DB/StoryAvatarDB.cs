/*
 * Story avatars are loaded on first lookup from the "StoryAvatarDB" asset into a static list, and
 * each display name is localized during that load. GetStoryAvatar returns the first avatar with
 * the given ID, or null. Reset clears the list so the next lookup loads and localizes it again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DB
{
	public class StoryAvatarDB
	{
		[System.Serializable]
		public class StoryAvatarObj
		{
			public int      ID;
            public string   resourceName;
            public string   displayName;
            public string   localizedDisplayName;
            public float    offset;
        }

		static private List<StoryAvatarObj> s_StoryAvatars = null;

		public static void Reset()
		{
			s_StoryAvatars = null;
		}
		
		public static void InitFromEditor()
		{
		}

		public static void Init()
		{
			TextAsset localResourcesFile = DBFileHelper.TestLoadFromAB("StoryAvatarDB");
			ObjectSerializer<List<StoryAvatarObj>> serializer = new ObjectSerializer<List<StoryAvatarObj>>();
			s_StoryAvatars = serializer.GetSerializedObjectFromTextAsset(localResourcesFile);
            foreach(var avatar in s_StoryAvatars) 
            {
                avatar.localizedDisplayName = LocUtil.Localize(avatar.displayName);
            }
		}

		private static void InitFromJSON()
		{
		}

		public static StoryAvatarObj GetStoryAvatar (int ID)
		{
			if (s_StoryAvatars == null)
				Init ();

			foreach (var item in s_StoryAvatars) 
			{
				if (item.ID == ID) {
					return item;
				}
			}

			return null;
		}
	}
}
