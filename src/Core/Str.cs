namespace Core
{
	/// <summary>String helpers: an empty string constant, null-or-empty test, null-safe ordinal equality.</summary>
	public static class Str
	{
		public const string EMPTY = "";

		public static bool IsEmpty(string s)
		{
			return string.IsNullOrEmpty(s);
		}

		public static bool Equals(string a, string b)
		{
			return string.Equals(a, b, System.StringComparison.Ordinal);
		}
	}
}

namespace DB.Core
{
	/// <summary>Inside namespace DB, "Core.Str" binds here; forwards to global Core.Str.</summary>
	public static class Str
	{
		public const string EMPTY = global::Core.Str.EMPTY;

		public static bool IsEmpty(string s) { return global::Core.Str.IsEmpty(s); }

		public static bool Equals(string a, string b) { return global::Core.Str.Equals(a, b); }
	}
}
