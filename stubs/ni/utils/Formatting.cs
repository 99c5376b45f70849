// Stand-in for the ni framework's number formatting and value conversion.
using System;
using System.Globalization;

namespace ni.utils.str
{
	public static class StringUtils
	{
		public static string formatInt(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}

namespace ni.utils.math
{
	public static class TypeConvert
	{
		/// <summary>A number (or numeric text) as an int, truncated.</summary>
		public static int asInt(object value)
		{
			return value is string text ? (int)float.Parse(text, CultureInfo.InvariantCulture) : (int)Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}
	}
}
