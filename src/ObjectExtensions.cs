/// <summary>
/// Extensions on boxed values.
/// </summary>
public static class ObjectExtensions {
	/// <summary>True for a boxed numeric type (integers, floating point, decimal).</summary>
	public static bool IsNumber(this object value) {
		return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
			|| value is long || value is ulong || value is float || value is double || value is decimal;
	}
}
