/*
 * Serves the game's rule values from one JSON text file. The static constructor loads the file
 * once, and every public getter passes a key to getStr, which reads that node on first request and
 * caches it as a Str. getBool and getInt then interpret the cached text, so a key missing from the
 * file reads as false, 0 or null.
 */
using ni.collections;
using ni.serialization;
using ni.utils.json;
using ni.utils.math;
using ni.utils.str;

namespace Gameplay {
	/// <summary>The game's rules (modes, level counts, window paths), read from Config/gameRules.</summary>
	public static class GameRules {
		private static readonly Str KEY_RULES_PATH = Str.create("Config/gameRules");
		private static readonly JsonSerializer jsonSerializer;
		/// <summary>
		/// Cache of raw values by key, filled lazily and never cleared, so the file is consulted
		/// once per key for the life of the process.
		/// </summary>
		private static readonly LookupTable<Str, Str> rulesValues = new LookupTable<Str, Str>();

		static GameRules() {
			jsonSerializer = JsonSerializer.createFromTextFile(KEY_RULES_PATH, true);
		}

		public static bool AchievesActive() { return getBool("achievesActive"); }
		public static bool AutoPlay() { return getBool("autoPlay"); }
		public static bool CollectorMode() { return getBool("collectorMode"); }
		public static bool IsSteam() { return getBool("isSteam"); }
		public static bool DebugShowLockedLevels() { return getBool("debugShowLockedLevels"); }
		public static bool ShowLockedLevelsInfo() { return getBool("showLockedLevelsInfo"); }
		public static bool isAllLevelsOpen() { return getBool("allLevelsOpen"); }
		public static bool isGameFinished() { return getBool("gameFinished"); }
		public static bool isNumberFormattingEnabled() { return getBool("numberFormatting"); }
		public static int LevelStartAt() { return getInt("levelStartAt"); }
		public static int TargetFrameRate() { return getInt("targetFrameRate"); }
		public static int VSyncCount() { return getInt("vSyncCount"); }
		public static int getTotalLevelsCount() { return getInt("totalLevels"); }
		public static int getTotalExtraLevelsCount() { return getInt("totalExtraLevels"); }
		public static int LevelInfoPopupShowTimeout() { return getInt("levelInfoPopupShowTimeout"); }
		public static int LevelInfoPopupHideTimeout() { return getInt("levelInfoPopupHideTimeout"); }
		public static Str ConfirmationWindowPath() { return getStr("confirmationWindowPath"); }
		public static Str DeletePlayerWindowPath() { return getStr("deletePlayerWindowPath"); }
		public static Str CreatePlayerWindowPath1() { return getStr("createPlayerWindowPath1"); }
		public static Str InfoWindowPath() { return getStr("infoWindowPath"); }

		private static Str getStr(string key)
		{
			var name = Str.create(key);
			if (!rulesValues.containsKey(name))
			{
				// A failed load leaves jsonSerializer null, and the key then caches as null, just
				// like a missing node.
				JSONNode node = jsonSerializer == null ? null : jsonSerializer.getJSONNode(key);
				rulesValues.set(name, node == null || node.Value == null ? null : Str.create(node.Value));
			}
			return rulesValues.get(name);
		}

		private static bool getBool(string key)
		{
			var value = getStr(key);
			// Only the exact text true counts: True, 1 or a missing key all give false.
			return value != null && value.String == "true";
		}

		private static int getInt(string key)
		{
			var value = getStr(key);
			// Stays 0 when the key is absent; for example, a file without totalExtraLevels reports
			// no extra levels.
			int result = 0;
			if (value != null)
			{
				NIMathUtils.TryParse(value.String, out result);
			}
			return result;
		}
	}
}
