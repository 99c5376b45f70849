// Stand-in for the ni framework's localization: %key% texts are looked up in Resources/Strings/strings.json; unknown keys stay as they are.
using System.Collections.Generic;
using System.Text.Json;
using Json = System.Text.Json.JsonSerializer;
using System.Text.RegularExpressions;
using ni.serialization;

namespace ni.utils.str
{
	public partial class LocalizationManager
	{
		private Dictionary<string, string> myStrings;
		private static readonly Regex myKeyPattern = new Regex("%[A-Za-z0-9_.?!:\\-]+%");

		private Dictionary<string, string> strings()
		{
			if (myStrings == null)
			{
				var text = Resources.LoadText("Strings/strings");
				myStrings = text == null ? new Dictionary<string, string>() : Json.Deserialize<Dictionary<string, string>>(text);
			}
			return myStrings;
		}

		/// <summary>Replaces every %key% in the text with its string; a text without keys comes back unchanged.</summary>
		public string getLocalizedString(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			return myKeyPattern.Replace(text, m =>
			{
				string value;
				return strings().TryGetValue(m.Value.Trim('%'), out value) ? value : m.Value;
			});
		}

		public string getLocalizedString(Str text)
		{
			return getLocalizedString(text == null ? null : text.String);
		}

		/// <summary>The player's name for Dracula, filled into dialog texts.</summary>
		public string getDracula()
		{
			return getLocalizedString("%dracula_name%");
		}
	}
}
