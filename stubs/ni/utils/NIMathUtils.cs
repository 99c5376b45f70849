// Stand-in for the ni framework's number helpers: invariant-culture parsing and the rounding the game asks for.
using System;
using System.Globalization;

namespace ni.utils.math
{
	public static partial class NIMathUtils
	{
		private static readonly Random myRandom = new Random();

		public static bool TryParse(string text, out int value)
		{
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return true;
			}
			float f;
			if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			{
				value = (int)f;
				return true;
			}
			return false;
		}

		public static bool TryParse(string text, out float value)
		{
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		public static int ParseToInt(string text)
		{
			int value;
			TryParse(text, out value);
			return value;
		}

		public static bool equal(float a, float b)
		{
			return Math.Abs(a - b) < 0.0001f;
		}

		/// <summary>A random integer in [min, max], both included.</summary>
		public static int randomNormal(int min, int max)
		{
			return max <= min ? min : myRandom.Next(min, max + 1);
		}

		public static float roundXdigits(float value, int digits)
		{
			return (float)Math.Round(value, digits);
		}

		public static float truncate2digits(float value)
		{
			return (float)(Math.Truncate(value * 100.0) / 100.0);
		}
	}
}
