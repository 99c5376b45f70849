// Stand-in for the ni framework's string helpers, texts part: a name as the %key% a text is translated by, numbers with grouped digits.
using System.Globalization;

namespace ni.utils.str
{
	public static partial class StringUtils
	{
		public static string asLocalizationKey(string name)
		{
			return "%" + name + "%";
		}

		/// <summary>The number with its digits in groups of three, joined by the symbol (e.g. 12 345).</summary>
		public static string formatNumber(int value, string groupingSymbol)
		{
			var format = new NumberFormatInfo { NumberGroupSeparator = groupingSymbol ?? "", NumberGroupSizes = new[] { 3 } };
			return value.ToString("#,0", format);
		}
	}
}
