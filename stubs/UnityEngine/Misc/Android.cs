// Stand-in for the Unity engine: AndroidJavaObject / AndroidJavaClass, answering as an absent Android service (never throws);
// Google Play services answer present only while a test has signed a player in.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class AndroidJavaObject : IDisposable {
		// Every call made on any Java object, e.g. "com.unity3d.player.UnityPlayer.currentActivity", for tests to read.
		public static readonly List<string> Calls = new List<string>();
		static AndroidJavaObject() { Engine.WorldReset += () => Calls.Clear(); }

		// Answers that mean "not there" where the type's default would mean success.
		static readonly Dictionary<string, object> s_Absent = new Dictionary<string, object> {
			{ "isGooglePlayServicesAvailable", 1 },  // ConnectionResult.SERVICE_MISSING
		};

		// Set by the sign-in stand-in's test-only switch: Google Play services answer present (0, SUCCESS).
		public static bool TestOnlyPlayServices;

		readonly string m_ClassName;
		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className ?? ""; }

		protected T Answer<T>(string member) {
			Calls.Add(m_ClassName + "." + member);
			if (TestOnlyPlayServices && member == "isGooglePlayServicesAvailable") return default(T);
			if (s_Absent.TryGetValue(member, out object v) && v is T t) return t;
			if (typeof(T) == typeof(string)) return (T)(object)"";
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_ClassName + "." + member);
			if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(m_ClassName + "." + member);
			return default(T);
		}

		public void Call(string methodName, params object[] args) { Answer<object>(methodName); }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
		public void CallStatic(string methodName, params object[] args) { Answer<object>(methodName); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
