// Stand-in for the ni framework's text object, number formatting and value conversion, only as far as DraculaLogicHelper calls them (the windows part of the stand-in may hold fuller ones: keep one).
using System;
using System.Globalization;

namespace ni.game.based.text
{
	public class TextObjectTMP : BaseObject
	{
		private string myText = "";

		/// <summary>Shows the text untranslated.</summary>
		public void setTextAsIs(string text)
		{
			myText = text ?? "";
		}

		public string getText()
		{
			return myText;
		}
	}
}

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
