// Stand-in for the ni framework's player profiles and settings: values per player, kept for the run and saved to one JSON file in the data folder (DRACULA_DATA_DIR, default ./data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ni.config
{
	public partial class ProfileStorage
	{
		private JsonObject myRoot;
		private bool myInitialized;

		public static string dataFolder()
		{
			var folder = Environment.GetEnvironmentVariable("DRACULA_DATA_DIR");
			return string.IsNullOrEmpty(folder) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : folder;
		}

		private static string file()
		{
			return Path.Combine(dataFolder(), "profiles.json");
		}

		private JsonObject root()
		{
			if (myRoot == null)
			{
				try
				{
					myRoot = File.Exists(file()) ? JsonNode.Parse(File.ReadAllText(file())) as JsonObject : null;
				} catch (JsonException)
				{
					myRoot = null;
				}
				myRoot = myRoot ?? new JsonObject { ["current"] = "Player", ["profiles"] = new JsonObject { ["Player"] = new JsonObject() } };
			}
			return myRoot;
		}

		private JsonObject profile()
		{
			var profiles = (JsonObject)root()["profiles"];
			var current = getCurrentProfileName();
			if (!(profiles[current] is JsonObject values))
			{
				values = new JsonObject();
				profiles[current] = values;
			}
			return values;
		}

		public bool isInitialized()
		{
			return myInitialized;
		}

		/// <summary>Reads the profiles file; a broken file throws, as the game expects.</summary>
		public void initializeRegistry()
		{
			myRoot = null;
			if (File.Exists(file()))
			{
				myRoot = JsonNode.Parse(File.ReadAllText(file())) as JsonObject;
			}
			root();
			myInitialized = true;
		}

		public void deleteRegisteredProfilesFile()
		{
			if (File.Exists(file()))
			{
				File.Delete(file());
			}
			myRoot = null;
			myInitialized = true;
		}

		public string getCurrentProfileName()
		{
			return (string)root()["current"];
		}

		public object getCurrentProfileId()
		{
			return getCurrentProfileName();
		}

		public bool isAuthorized()
		{
			return !string.IsNullOrEmpty(getCurrentProfileName());
		}

		public List<string> getProfileNames()
		{
			var result = new List<string>();
			foreach (var entry in (JsonObject)root()["profiles"])
			{
				result.Add(entry.Key);
			}
			return result;
		}

		/// <summary>Makes the named profile current, creating it if new.</summary>
		public void setCurrentProfile(string profileName)
		{
			root()["current"] = profileName;
			profile();
			save(true);
		}

		public void deleteProfile(string profileName)
		{
			((JsonObject)root()["profiles"]).Remove(profileName);
			if (getCurrentProfileName() == profileName)
			{
				var names = getProfileNames();
				root()["current"] = names.Count > 0 ? names[0] : "";
			}
			save(true);
		}

		public bool hasKey(string key)
		{
			return profile().ContainsKey(key);
		}

		public int getValue(string key)
		{
			var node = profile()[key] as JsonValue;
			if (node == null)
			{
				return 0;
			}
			if (node.TryGetValue(out bool b))
			{
				return b ? 1 : 0;
			}
			return node.TryGetValue(out int i) ? i : 0;
		}

		public bool getValue(string key, bool defaultValue)
		{
			var node = profile()[key] as JsonValue;
			if (node == null)
			{
				return defaultValue;
			}
			if (node.TryGetValue(out bool b))
			{
				return b;
			}
			return node.TryGetValue(out int i) ? i != 0 : defaultValue;
		}

		public string getStringValue(string key)
		{
			var node = profile()[key] as JsonValue;
			return node == null ? null : (node.TryGetValue(out string s) ? s : node.ToJsonString());
		}

		public void setValue(string key, int value) { profile()[key] = value; save(true); }
		public void setValue(string key, bool value) { profile()[key] = value; save(true); }
		public void setValue(string key, string value) { profile()[key] = value; save(true); }

		public void save(bool force)
		{
			Directory.CreateDirectory(dataFolder());
			File.WriteAllText(file(), root().ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
