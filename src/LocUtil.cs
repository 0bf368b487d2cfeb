using System;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using I2.Loc;
using UnityEngine.UI;

/// <summary>
/// Localization helpers over I2: a term is looked up (an unknown term comes back as itself), then
/// its parameters are filled: "{0}" style from an object array, "{name}" / "{[name]}" style from the
/// members of an object.
/// </summary>
public static class LocUtil
{
	public static string Localize(string term)
	{
		if (string.IsNullOrEmpty(term))
			return term;
		string s = LocalizationManager.GetTranslation(term);
		return string.IsNullOrEmpty(s) ? term : s;
	}

	/// <summary>Localizes a term and fills its parameters; the context object is not used.</summary>
	public static string Localize(UnityEngine.Object context, string term, params object[] args)
	{
		return FillParams(Localize(term), args);
	}

	public static void AssignText(Text text, string value)
	{
		if (text != null)
			text.text = value;
	}

	public static void LocalizeAndAssignText(Text text, string term)
	{
		AssignText(text, Localize(term));
	}

	public static void LocalizeAndAssignText(Text text, string term, params object[] args)
	{
		AssignText(text, FillParams(Localize(term), args));
	}

	/// <summary>
	/// One non-array argument that is not a plain value (an anonymous object) gives named
	/// parameters; otherwise the arguments are positional.
	/// </summary>
	public static string FillParams(string s, object[] args)
	{
		if (s == null || args == null || args.Length == 0)
			return s;
		if (args.Length == 1 && args[0] != null && IsNamedArgs(args[0]))
			return FillNamed(s, args[0]);
		for (int i = 0; i < args.Length; i++) {
			string v = args[i] == null ? "" : args[i].ToString();
			s = s.Replace("{" + i + "}", v).Replace("{[" + i + "]}", v);
		}
		return s;
	}

	static bool IsNamedArgs(object o)
	{
		Type t = o.GetType();
		return !(t.IsPrimitive || o is string || o is decimal || o is IEnumerable || t.IsEnum);
	}

	static string FillNamed(string s, object named)
	{
		Type t = named.GetType();
		return Regex.Replace(s, @"\{\[?([A-Za-z_][A-Za-z0-9_]*)\]?\}", m => {
			string name = m.Groups[1].Value;
			PropertyInfo p = t.GetProperty(name);
			if (p != null) return Convert.ToString(p.GetValue(named));
			FieldInfo f = t.GetField(name);
			if (f != null) return Convert.ToString(f.GetValue(named));
			return m.Value;
		});
	}
}
