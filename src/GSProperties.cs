/*
 * Reads a loosely typed static property by ID and converts it with Convert to float, int or
 * string, giving 0, 0 or null when no record or value is found.
 */
using System;

[Serializable]
public class GSProperties : GSStaticData<GSProperties>, IStaticData
{
	public object value;

	public static float ByIdAsFloat(string id)
	{
		GSProperties prop = GSStaticData<GSProperties>.ByID(id);

		if (prop != null && prop.value != null)
			return Convert.ToSingle(prop.value);

		return 0f;
	}

	public static int ByIdAsInt(string id)
	{
		GSProperties prop = GSStaticData<GSProperties>.ByID(id);

		if (prop != null && prop.value != null)
			return Convert.ToInt32(prop.value);

		return 0;
	}

	public static string ByIdAsString(string id)
	{
		GSProperties prop = GSStaticData<GSProperties>.ByID(id);

		if (prop != null && prop.value != null)
			return Convert.ToString(prop.value);

		return null;
	}

	public void PostProcessData()
	{}
}
