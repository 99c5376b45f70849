// Stand-in for the ni framework's number formatting and value conversion.
using System;
using System.Globalization;

namespace ni.utils.str
{
	public static partial class StringUtils
	{
		public static string formatInt(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}

namespace ni.utils.math
{
	public static partial class TypeConvert
	{
		/// <summary>A number (or numeric text) as an int, truncated.</summary>
		public static int asInt(object value)
		{
			return value is string text ? (int)float.Parse(text, CultureInfo.InvariantCulture) : (int)Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}
	}
}

namespace ni.utils.str
{
	public static partial class StringUtils
	{
		/// <summary>Milliseconds as "m:ss".</summary>
		public static string millisecondsToTimeString(int milliseconds)
		{
			int seconds = Math.Max(0, milliseconds) / 1000;
			return (seconds / 60).ToString(CultureInfo.InvariantCulture) + ":" + (seconds % 60).ToString("00", CultureInfo.InvariantCulture);
		}
	}
}

namespace ni.utils.math
{
	public static partial class TypeConvert
	{
		/// <summary>A number (or numeric text) as a float.</summary>
		public static float asFloat(object value)
		{
			return value is string text ? float.Parse(text, CultureInfo.InvariantCulture) : Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}
	}
}
