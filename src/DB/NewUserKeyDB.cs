/*
 * Loads the starting key grants for a new user from the "NewUserKeyDB" text asset as an array of
 * key ID and quantity pairs. GetDefaultKeys loads the array on first use and builds a new
 * key-to-quantity dictionary from it on each call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DB {
	public class NewUserKeyDB : MonoBehaviour {
		
		#region members

		private static keyImportObj[] s_keyData = null;

		#endregion

		#region methods

		#region init

		public static void Reset() {
			s_keyData = null;
		}

		public static void InitFromEditor() {
		}

		public static void Init() {
			TextAsset tempTextAsset = DBFileHelper.TestLoadFromAB("NewUserKeyDB");

			ObjectSerializer<keyImportObj[]> keys = new ObjectSerializer<keyImportObj[]>();

			s_keyData = keys.GetSerializedObjectFromTextAsset(tempTextAsset);

		}
		
		private static void InitFromJSON() {
		}

		#endregion

		/// <summary>
		/// Gets the Default keys from the key database.
		/// </summary>
		public static Dictionary<int, int> GetDefaultKeys() {
			if (s_keyData == null) {
				Init();
			}

			Dictionary<int, int> summonKeys = new Dictionary<int, int>();

			// If loading left the array null, an empty dictionary is returned and Init runs again
			// on the next call.
			if (s_keyData != null) {
				for (int i = 0; i < s_keyData.Length; i++) {
					// Add throws when the same keyID appears twice in the data.
					summonKeys.Add(s_keyData[i].keyID, s_keyData[i].quantity);
				}
			}
			return summonKeys;
		}

		#endregion

		#region classes

		[System.Serializable]
		private class keyImportObj {
			public int keyID;
			public int quantity;
		}

		#endregion
	}
}
