// Stand-in for the Unity engine: UnityEngine.Assertions (a failed assertion logs an error, as Unity does by default).
using System.Collections.Generic;

namespace UnityEngine.Assertions {
	public static class Assert {
		/// <summary>
		/// Failures are logged with Debug.LogError. Unity reports a failed assertion through
		/// Debug.LogAssertion as LogType.Assert instead.
		/// </summary>
		static void Fail(string what, string message) { Debug.LogError("Assertion failed. " + what + (string.IsNullOrEmpty(message) ? "" : "\n" + message)); }
		static bool IsNullValue(object value) { return value == null || (value is Object o && !o); }

		public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
		public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
		public static void IsNull(object value, string message = null) { if (!IsNullValue(value)) Fail("Value was not Null", message); }
		public static void IsNotNull(object value, string message = null) { if (IsNullValue(value)) Fail("Value was Null", message); }
		public static void AreEqual<T>(T expected, T actual, string message = null) {
			if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
		}
	}
}
