/*
 * Fetches database text as a named TextAsset through the ABM singleton, or as disk file text,
 * where a missing path is logged and yields empty text.
 */
using UnityEngine;

using System;
using System.IO;
using Core;

namespace DB
{
	public static class DBFileHelper
	{
		public static TextAsset TestLoadFromAB(string prefabName)
		{
			return Singleton<ABM>.Instance.loadAsset<TextAsset>(prefabName);
		}

		public static string LoadFromJSON(string path)
		{
			string jsonText = String.Empty;

			if (File.Exists(path))
			{
				jsonText = File.ReadAllText(path);
			}
			else
			{
				UnityEngine.Debug.LogError("path does not exist: " + path);
			}

			return jsonText;
		}
	}
}
