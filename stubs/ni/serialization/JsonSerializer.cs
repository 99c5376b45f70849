// Stand-in for the ni framework's JSON serializer on System.Text.Json: read a node's fields with defaults, add fields, round-trip.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using ni.utils.json;
using ni.utils.str;
using UnityEngine;

namespace ni.serialization
{
	public partial class JsonSerializer
	{
		public partial class Array
		{
			private readonly JsonArray myArray;

			public Array(JsonArray array)
			{
				myArray = array;
			}

			public int size()
			{
				return myArray.Count;
			}

			public JsonSerializer getItem(int index)
			{
				return new JsonSerializer(myArray[index] as JsonObject ?? new JsonObject());
			}
		}

		private readonly JsonObject myNode;

		public JsonSerializer() : this(new JsonObject())
		{
		}

		public JsonSerializer(JsonObject node)
		{
			myNode = node;
		}

		public JsonObject Node => myNode;

		public static JsonSerializer parse(string text)
		{
			return new JsonSerializer(JsonNode.Parse(text) as JsonObject ?? new JsonObject());
		}

		/// <summary>Reads Resources/&lt;path&gt;.json of the build output; null where there is no such file.</summary>
		public static JsonSerializer createFromTextFile(Str path, bool isResource)
		{
			string text = Resources.LoadText(path.String);
			return text == null ? null : parse(text);
		}

		public bool has(string key)
		{
			return myNode.ContainsKey(key);
		}

		public void add(string key, float value) { myNode[key] = value; }
		public void add(string key, bool value) { myNode[key] = value; }
		public void add(string key, string value) { myNode[key] = value; }
		public void add(string key, Str value) { myNode[key] = value == null ? null : value.String; }

		public Array getArray(string key)
		{
			return myNode[key] is JsonArray array ? new Array(array) : null;
		}

		public JsonSerializer getObject(string key)
		{
			return myNode[key] is JsonObject obj ? new JsonSerializer(obj) : null;
		}

		public JSONNode getJSONNode(string key)
		{
			if (!myNode.TryGetPropertyValue(key, out var node))
			{
				return null;
			}
			return new JSONNode(node == null ? null : (node is JsonValue v && v.TryGetValue(out string s) ? s : node.ToJsonString()));
		}

		private JsonValue value(string key)
		{
			return myNode[key] as JsonValue;
		}

		/// <summary>A number node as double, whether parsed from text or added as a value.</summary>
		public static bool tryGetNumber(JsonValue v, out double number)
		{
			number = 0;
			if (v == null || v.GetValueKind() != JsonValueKind.Number)
			{
				return false;
			}
			if (v.TryGetValue(out double d)) { number = d; return true; }
			if (v.TryGetValue(out float f)) { number = f; return true; }
			if (v.TryGetValue(out int i)) { number = i; return true; }
			if (v.TryGetValue(out long l)) { number = l; return true; }
			return double.TryParse(v.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}

		public bool getBool(string key, bool defaultValue = false)
		{
			var v = value(key);
			if (v == null)
			{
				return defaultValue;
			}
			if (v.TryGetValue(out bool b))
			{
				return b;
			}
			if (v.TryGetValue(out string s) && bool.TryParse(s, out b))
			{
				return b;
			}
			return defaultValue;
		}

		public float getFloat(string key, float defaultValue = 0f)
		{
			var v = value(key);
			if (v == null)
			{
				return defaultValue;
			}
			if (tryGetNumber(v, out var number))
			{
				return (float)number;
			}
			return v.TryGetValue(out string s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
		}

		public int getInt(string key, int defaultValue = 0)
		{
			var v = value(key);
			if (v == null)
			{
				return defaultValue;
			}
			if (tryGetNumber(v, out var number))
			{
				return (int)number;
			}
			return v.TryGetValue(out string s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : defaultValue;
		}

		public string getString(string key, string defaultValue = null)
		{
			var v = value(key);
			if (v == null)
			{
				return defaultValue;
			}
			return v.TryGetValue(out string s) ? s : v.ToJsonString();
		}

		public Str getStr(string key, Str defaultValue = null)
		{
			var s = getString(key, null);
			return s == null ? defaultValue : Str.create(s);
		}

		public override string ToString()
		{
			return myNode.ToJsonString();
		}
	}

	public static partial class SerializerHelper
	{
		/// <summary>"r,g,b,a" with invariant decimals.</summary>
		public static string stringFromColor(Color color)
		{
			return string.Join(",", new[] { color.r, color.g, color.b, color.a }.Select(f => f.ToString("R", CultureInfo.InvariantCulture)));
		}

		public static Color colorFromString(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return new Color(0, 0, 0, 0);
			}
			var parts = text.Split(',');
			float part(int i) => i < parts.Length && float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : (i == 3 ? 1f : 0f);
			return new Color(part(0), part(1), part(2), part(3));
		}
	}
}

namespace ni.utils.json
{
	public partial class JSONNode
	{
		public readonly string Value;

		public JSONNode(string value)
		{
			Value = value;
		}
	}
}
