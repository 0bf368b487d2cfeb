/*
 * Loads reset time entries from the ResetTimeDB asset on the first lookup and finds one by ID with
 * a linear scan. Reset clears the list so the next GetResetTime reloads it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace DB
{
	public class ResetTimeDB 
	{
		[Serializable]
		public class ResetTime
		{
			public int ID;
			public int sec;
			public int disableKey;
		}

		private static List<ResetTime> s_ResetTimes = null;

		public static void Reset(){
			s_ResetTimes = null;
		}

		public static void initFromEditor()
		{
		}

		public static void init()
		{
			TextAsset _textAsset = DBFileHelper.TestLoadFromAB("ResetTimeDB");
			ObjectSerializer<List<ResetTime>> _serializer = new ObjectSerializer<List<ResetTime>>();
			s_ResetTimes = _serializer.GetSerializedObjectFromTextAsset (_textAsset);
		}

		private static void initFromJSON()
		{
		}

		/// <summary>
		/// Returns the first entry with the ID. Otherwise it logs an error and returns null, so
		/// callers must handle null.
		/// </summary>
		public static ResetTime GetResetTime(int resetTimeID)
		{
			if (s_ResetTimes == null)
			{
				init ();
			}
			foreach (ResetTime _resetTime in s_ResetTimes)
			{
				if (_resetTime.ID == resetTimeID)
				{
					return _resetTime;
				}
			}
			Debug.LogError ("no reset time found for resetTimeID: " + resetTimeID);
			return null;
		}
	}

}
