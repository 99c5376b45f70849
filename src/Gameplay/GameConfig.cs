/*
 * Reads gameplay tuning values from the JSON text file at Config/appConfig and serves them in two
 * ways. The static constructor creates the lookup tables and the serializer, then runs LoadAll.
 * LoadAll reads each known key through a typed reader for int, float or string. It keeps the
 * result in that setting's static field and also sets it into the table for that type, under the
 * same key text. Named properties return the cached fields, while GetInt, GetFloat and GetString
 * look a key up by name in the matching table. So a key is found by name only through the accessor
 * of the type it was loaded as.
 */
using System;
using ni.collections;
using ni.serialization;
using ni.utils.json;
using ni.utils.math;
using ni.utils.str;


namespace Gameplay {
	public static class GameConfig {
		/// <summary>
		/// Runs once, before any static member is first used, so every property and Get call sees
		/// loaded values. C# runs the static field initializer for KEY_CONFIG_PATH before this
		/// body, so the path is ready on the serializer line even though it is declared further
		/// down. The tables must exist before LoadAll because LoadAll writes into them. The
		/// serializer must exist first because every typed reader queries it.
		/// </summary>
		static GameConfig() {
			configIntValues = new LookupTable<Str, int>();
			configFloatValues = new LookupTable<Str, float>();
			configBooleanValues = new LookupTable<Str, bool>();
			configStringValues = new LookupTable<Str, Str>();
			// This is the only place the serializer is created; LoadAll and the typed readers all
			// reuse this one instance, so calling LoadAll again re-reads it rather than building a
			// new one from the file.
			jsonSerializer = JsonSerializer.createFromTextFile(KEY_CONFIG_PATH, true);
            // Must stay last in the constructor, after the tables and serializer above are
            // assigned.
            LoadAll();
		}
		/// <summary>
		/// Every entry takes the same two steps. First it reads the key through the reader for its
		/// type and keeps the result in the static field behind the named property. Then it sets
		/// the same value into that type's table under the identical key text, so the name-based
		/// getter returns what the property returns. To add a setting, repeat both steps with one
		/// key string and make the reader, field type and table agree. Otherwise the property and
		/// the name lookup see different types or tables. Calling this again overwrites both the
		/// fields and the table entries.
		/// </summary>
		public static void LoadAll() {
			// Example: when the reader gets a null node or null value for
			// NewbieMode3StarsExtraTime it returns 0, so both NewbieMode3StarsExtraTime and
			// GetInt("NewbieMode3StarsExtraTime") give 0.
			NEWBIE_MODE_3_STARS_EXTRA_TIME_ = getConfigIntValue("NewbieMode3StarsExtraTime");
			configIntValues.set(Str.create("NewbieMode3StarsExtraTime"), NEWBIE_MODE_3_STARS_EXTRA_TIME_);
			
			AMULET_BOOSTER_WORKER_RUNSPEED_TIME_ = getConfigIntValue("boosterWorkerRunspeedAmuletTime");
			configIntValues.set(Str.create("boosterWorkerRunspeedAmuletTime"), AMULET_BOOSTER_WORKER_RUNSPEED_TIME_);
			
			// Float settings go through getConfigFloatValue and into configFloatValues; asking
			// GetInt for this key searches the int table, where it is never set.
			CHARACTER_SPEED_ = getConfigFloatValue("CharacterSpeed");
			configFloatValues.set(Str.create("CharacterSpeed"), CHARACTER_SPEED_);
			
			TIMEOUT_BUILDING_INCOME_ = getConfigIntValue("TimeoutBuildingIncome");
			configIntValues.set(Str.create("TimeoutBuildingIncome"), TIMEOUT_BUILDING_INCOME_);
			
			BOOSTER_PRODUCTION_SPEED_AMULET_ = getConfigFloatValue("booster_productionspeed_amulet");
			configFloatValues.set(Str.create("booster_productionspeed_amulet"), BOOSTER_PRODUCTION_SPEED_AMULET_);
			
			AMULET_BOOSTER_PRODUCTION_TIME_ = getConfigIntValue("boosterProduceAmuletTime");
			configIntValues.set(Str.create("boosterProduceAmuletTime"), AMULET_BOOSTER_PRODUCTION_TIME_);
			
			AMULET_BOOSTER_WORKER_JOBSPEED_TIME_ = getConfigIntValue("boosterWorkerJobspeedAmuletTime");
			configIntValues.set(Str.create("boosterWorkerJobspeedAmuletTime"), AMULET_BOOSTER_WORKER_JOBSPEED_TIME_);
			
			AMULET_BOOSTER_STONE_VALUE_ = getConfigIntValue("boosterStoneAmuletIncValue");
			configIntValues.set(Str.create("boosterStoneAmuletIncValue"), AMULET_BOOSTER_STONE_VALUE_);
			
			ACHIEVE_TOOLTIP_OFFSET_ = getConfigFloatValue("achieveTooltipOffsetY");
			configFloatValues.set(Str.create("achieveTooltipOffsetY"), ACHIEVE_TOOLTIP_OFFSET_);
			
			ACHIEVE_FOUND_TIMEOUT_ = getConfigIntValue("timeToShowAchieveFoundPopup");
			configIntValues.set(Str.create("timeToShowAchieveFoundPopup"), ACHIEVE_FOUND_TIMEOUT_);
			
			AMULET_BOOSTER_LEVELUP_TIME_ = getConfigIntValue("boosterLevelupAmuletTime");
			configIntValues.set(Str.create("boosterLevelupAmuletTime"), AMULET_BOOSTER_LEVELUP_TIME_);
			
			AMULET_BOOSTER_WORKER_ADD_TIME_ = getConfigIntValue("boosterWorkerAddAmuletTime");
			configIntValues.set(Str.create("boosterWorkerAddAmuletTime"), AMULET_BOOSTER_WORKER_ADD_TIME_);
			
			BOOSTER_WORKER_ADD_ = getConfigIntValue("booster_worker_add");
			configIntValues.set(Str.create("booster_worker_add"), BOOSTER_WORKER_ADD_);
			
			MAP_INFO_POPUP_SHOW_TIMEOUT_ = getConfigIntValue("mapInfoPopupShowTimeout");
			configIntValues.set(Str.create("mapInfoPopupShowTimeout"), MAP_INFO_POPUP_SHOW_TIMEOUT_);
			
			// String settings fall back to null instead of 0, and that null is both kept in the
			// field and set into the string table.
			AMULET_BOOSTER_STONE_VARIABLE_ = getConfigStringValue("boosterStoneAmuletVariable");
			configStringValues.set(Str.create("boosterStoneAmuletVariable"), AMULET_BOOSTER_STONE_VARIABLE_);
			
			AMULET_BOOSTER_RUNSPEED_TIME_ = getConfigIntValue("boosterRunspeedAmuletTime");
			configIntValues.set(Str.create("boosterRunspeedAmuletTime"), AMULET_BOOSTER_RUNSPEED_TIME_);
			
			WORKER_IDLE_TIME_AFTER_JOB_ = getConfigIntValue("WorkerIdleTimeAfterJob");
			configIntValues.set(Str.create("WorkerIdleTimeAfterJob"), WORKER_IDLE_TIME_AFTER_JOB_);
			
			AMULET_BOOSTER_STONE_TIME_ = getConfigIntValue("boosterStoneAmuletTime");
			configIntValues.set(Str.create("boosterStoneAmuletTime"), AMULET_BOOSTER_STONE_TIME_);
			
			MAP_INFO_POPUP_HIDE_TIMEOUT_ = getConfigIntValue("mapInfoPopupHideTimeout");
			configIntValues.set(Str.create("mapInfoPopupHideTimeout"), MAP_INFO_POPUP_HIDE_TIMEOUT_);
			
			AMULET_BOOSTER_JOBSPEED_TIME_ = getConfigIntValue("boosterJobspeedAmuletTime");
			configIntValues.set(Str.create("boosterJobspeedAmuletTime"), AMULET_BOOSTER_JOBSPEED_TIME_);
			
			// This offset is loaded as an int while achieveTooltipOffsetY above is a float, so
			// GetFloat("mapInfoPopupOffsetY") looks in the float table, where this key is never
			// set.
			MAP_INFO_POPUP_OFFSET_ = getConfigIntValue("mapInfoPopupOffsetY");
			configIntValues.set(Str.create("mapInfoPopupOffsetY"), MAP_INFO_POPUP_OFFSET_);
			
			BOOSTERS_COUNT_ = getConfigIntValue("boostersCount");
			configIntValues.set(Str.create("boostersCount"), BOOSTERS_COUNT_);
			
			BOOSTER_WORKER_JOBSPEED_AMULET_ = getConfigFloatValue("booster_worker_jobspeed_amulet");
			configFloatValues.set(Str.create("booster_worker_jobspeed_amulet"), BOOSTER_WORKER_JOBSPEED_AMULET_);
			
			MA_WORKER_ = getConfigStringValue("WorkerMAName");
			configStringValues.set(Str.create("WorkerMAName"), MA_WORKER_);
			
			MAX_WORKER_ICONS_TO_SHOW_ = getConfigIntValue("maxWorkerIconsToShow");
			configIntValues.set(Str.create("maxWorkerIconsToShow"), MAX_WORKER_ICONS_TO_SHOW_);
			
			LEVEL_COMPLETED_EVENT_DELAY_ = getConfigIntValue("LevelCompletedEventDelay");
			configIntValues.set(Str.create("LevelCompletedEventDelay"), LEVEL_COMPLETED_EVENT_DELAY_);
			
			BOOSTER_WORKER_ADD_AMULET_ = getConfigIntValue("booster_worker_add_amulet");
			configIntValues.set(Str.create("booster_worker_add_amulet"), BOOSTER_WORKER_ADD_AMULET_);
			
			BOOSTER_RUNSPEED_AMULET_ = getConfigFloatValue("booster_runspeed_amulet");
			configFloatValues.set(Str.create("booster_runspeed_amulet"), BOOSTER_RUNSPEED_AMULET_);
			
			// The key text is "comment" in lower case; the lookup uses the exact string given
			// here, so the JSON key must match it as written.
			COMMENT_ = getConfigStringValue("comment");
			configStringValues.set(Str.create("comment"), COMMENT_);
			
			BOOSTER_JOBSPEED_AMULET_ = getConfigFloatValue("booster_jobspeed_amulet");
			configFloatValues.set(Str.create("booster_jobspeed_amulet"), BOOSTER_JOBSPEED_AMULET_);
			
			AMULET_BOOSTER_PRODUCTIONSPEED_TIME_ = getConfigIntValue("boosterProductionspeedAmuletTime");
			configIntValues.set(Str.create("boosterProductionspeedAmuletTime"), AMULET_BOOSTER_PRODUCTIONSPEED_TIME_);
			
			AMULET_BOOSTER_WOOD_VALUE_ = getConfigIntValue("boosterWoodAmuletIncValue");
			configIntValues.set(Str.create("boosterWoodAmuletIncValue"), AMULET_BOOSTER_WOOD_VALUE_);
			
			BLINK_CRAFT_BUTTON_TIMEOUT_ = getConfigIntValue("timeToBlinkCraftButton");
			configIntValues.set(Str.create("timeToBlinkCraftButton"), BLINK_CRAFT_BUTTON_TIMEOUT_);
			
			AMULET_BOOSTER_GATHER_TIME_ = getConfigIntValue("boosterGatherAmuletTime");
			configIntValues.set(Str.create("boosterGatherAmuletTime"), AMULET_BOOSTER_GATHER_TIME_);
			
			VERTICAL_PROGRESSBAR_TIMEOUT_ = getConfigIntValue("boosterVerticalProgressbarTime");
			configIntValues.set(Str.create("boosterVerticalProgressbarTime"), VERTICAL_PROGRESSBAR_TIMEOUT_);
			
			BOOSTER_WORKER_RUNSPEED_AMULET_ = getConfigFloatValue("booster_worker_runspeed_amulet");
			configFloatValues.set(Str.create("booster_worker_runspeed_amulet"), BOOSTER_WORKER_RUNSPEED_AMULET_);
			
			AMULET_BOOSTER_WOOD_TIME_ = getConfigIntValue("boosterWoodAmuletTime");
			configIntValues.set(Str.create("boosterWoodAmuletTime"), AMULET_BOOSTER_WOOD_TIME_);
			
			HORIZONTAL_PROGRESSBAR_TIMEOUT_ = getConfigIntValue("boosterHorizontalProgressbarTime");
			configIntValues.set(Str.create("boosterHorizontalProgressbarTime"), HORIZONTAL_PROGRESSBAR_TIMEOUT_);
			
			AMULET_BOOSTER_WOOD_VARIABLE_ = getConfigStringValue("boosterWoodAmuletVariable");
			configStringValues.set(Str.create("boosterWoodAmuletVariable"), AMULET_BOOSTER_WOOD_VARIABLE_);
			
			BOOSTER_INFO_POPUP_LIFETIME_ = getConfigIntValue("boosterInfoPopupLifetime");
			configIntValues.set(Str.create("boosterInfoPopupLifetime"), BOOSTER_INFO_POPUP_LIFETIME_);
			
			// Last entry; a new setting can go anywhere in this method, since no entry reads
			// another entry's result.
			WORKER_SPEED_ = getConfigFloatValue("WorkerSpeed");
			configFloatValues.set(Str.create("WorkerSpeed"), WORKER_SPEED_);
			
		}
		/// <summary>
		/// Each property below returns the static field LoadAll filled, with no table lookup or
		/// parsing; the static constructor guarantees that fill has happened before the first read.
		/// </summary>
		public static int NewbieMode3StarsExtraTime {
			get {
				return NEWBIE_MODE_3_STARS_EXTRA_TIME_;
			}
		}
		public static int BoosterWorkerRunspeedAmuletTime {
			get {
				return AMULET_BOOSTER_WORKER_RUNSPEED_TIME_;
			}
		}
		public static float CharacterSpeed {
			get {
				return CHARACTER_SPEED_;
			}
		}
		public static int TimeoutBuildingIncome {
			get {
				return TIMEOUT_BUILDING_INCOME_;
			}
		}
		public static float BoosterProductionspeedAmulet {
			get {
				return BOOSTER_PRODUCTION_SPEED_AMULET_;
			}
		}
		public static int BoosterProduceAmuletTime {
			get {
				return AMULET_BOOSTER_PRODUCTION_TIME_;
			}
		}
		public static int BoosterWorkerJobspeedAmuletTime {
			get {
				return AMULET_BOOSTER_WORKER_JOBSPEED_TIME_;
			}
		}
		public static int BoosterStoneAmuletIncValue {
			get {
				return AMULET_BOOSTER_STONE_VALUE_;
			}
		}
		public static float AchieveTooltipOffsetY {
			get {
				return ACHIEVE_TOOLTIP_OFFSET_;
			}
		}
		public static int TimeToShowAchieveFoundPopup {
			get {
				return ACHIEVE_FOUND_TIMEOUT_;
			}
		}
		public static int BoosterLevelupAmuletTime {
			get {
				return AMULET_BOOSTER_LEVELUP_TIME_;
			}
		}
		public static int BoosterWorkerAddAmuletTime {
			get {
				return AMULET_BOOSTER_WORKER_ADD_TIME_;
			}
		}
		public static int BoosterWorkerAdd {
			get {
				return BOOSTER_WORKER_ADD_;
			}
		}
		public static int MapInfoPopupShowTimeout {
			get {
				return MAP_INFO_POPUP_SHOW_TIMEOUT_;
			}
		}
		public static Str BoosterStoneAmuletVariable {
			get {
				return AMULET_BOOSTER_STONE_VARIABLE_;
			}
		}
		public static int BoosterRunspeedAmuletTime {
			get {
				return AMULET_BOOSTER_RUNSPEED_TIME_;
			}
		}
		public static int WorkerIdleTimeAfterJob {
			get {
				return WORKER_IDLE_TIME_AFTER_JOB_;
			}
		}
		public static int BoosterStoneAmuletTime {
			get {
				return AMULET_BOOSTER_STONE_TIME_;
			}
		}
		public static int MapInfoPopupHideTimeout {
			get {
				return MAP_INFO_POPUP_HIDE_TIMEOUT_;
			}
		}
		public static int BoosterJobspeedAmuletTime {
			get {
				return AMULET_BOOSTER_JOBSPEED_TIME_;
			}
		}
		public static int MapInfoPopupOffsetY {
			get {
				return MAP_INFO_POPUP_OFFSET_;
			}
		}
		public static int BoostersCount {
			get {
				return BOOSTERS_COUNT_;
			}
		}
		public static float BoosterWorkerJobspeedAmulet {
			get {
				return BOOSTER_WORKER_JOBSPEED_AMULET_;
			}
		}
		public static Str WorkerMAName {
			get {
				return MA_WORKER_;
			}
		}
		public static int MaxWorkerIconsToShow {
			get {
				return MAX_WORKER_ICONS_TO_SHOW_;
			}
		}
		public static int LevelCompletedEventDelay {
			get {
				return LEVEL_COMPLETED_EVENT_DELAY_;
			}
		}
		public static int BoosterWorkerAddAmulet {
			get {
				return BOOSTER_WORKER_ADD_AMULET_;
			}
		}
		public static float BoosterRunspeedAmulet {
			get {
				return BOOSTER_RUNSPEED_AMULET_;
			}
		}
		public static Str Comment {
			get {
				return COMMENT_;
			}
		}
		public static float BoosterJobspeedAmulet {
			get {
				return BOOSTER_JOBSPEED_AMULET_;
			}
		}
		public static int BoosterProductionspeedAmuletTime {
			get {
				return AMULET_BOOSTER_PRODUCTIONSPEED_TIME_;
			}
		}
		public static int BoosterWoodAmuletIncValue {
			get {
				return AMULET_BOOSTER_WOOD_VALUE_;
			}
		}
		public static int TimeToBlinkCraftButton {
			get {
				return BLINK_CRAFT_BUTTON_TIMEOUT_;
			}
		}
		public static int BoosterGatherAmuletTime {
			get {
				return AMULET_BOOSTER_GATHER_TIME_;
			}
		}
		public static int BoosterVerticalProgressbarTime {
			get {
				return VERTICAL_PROGRESSBAR_TIMEOUT_;
			}
		}
		public static float BoosterWorkerRunspeedAmulet {
			get {
				return BOOSTER_WORKER_RUNSPEED_AMULET_;
			}
		}
		public static int BoosterWoodAmuletTime {
			get {
				return AMULET_BOOSTER_WOOD_TIME_;
			}
		}
		public static int BoosterHorizontalProgressbarTime {
			get {
				return HORIZONTAL_PROGRESSBAR_TIMEOUT_;
			}
		}
		public static Str BoosterWoodAmuletVariable {
			get {
				return AMULET_BOOSTER_WOOD_VARIABLE_;
			}
		}
		public static int BoosterInfoPopupLifetime {
			get {
				return BOOSTER_INFO_POPUP_LIFETIME_;
			}
		}
		public static float WorkerSpeed {
			get {
				return WORKER_SPEED_;
			}
		}
		
		
		
		/// <summary>
		/// Reads a key as an int. A missing node or a node with a null Value gives 0; otherwise the
		/// node's text is handed to NIMathUtils.TryParse.
		/// </summary>
		private static int getConfigIntValue(string key)
		{
			JSONNode node = jsonSerializer.getJSONNode(key);
	
			// The node is tested before its Value so that a null node is never dereferenced; both
			// cases become 0 rather than an exception.
			if(node == null || node.Value == null){
				return 0;
			}
			
			int nodeIntValue;
			// Only the out value of this call is used, so the int returned is whatever TryParse
			// writes to nodeIntValue.
			NIMathUtils.TryParse(node.Value, out nodeIntValue);
		
			return nodeIntValue;
		}
		
		/// <summary>
		/// Same flow as the int reader but parsing to float; the literal 0 returned on a null node
		/// or null Value becomes 0f.
		/// </summary>
		private static float getConfigFloatValue(string key)
		{
			JSONNode node = jsonSerializer.getJSONNode(key);
			
			if(node == null || node.Value == null){
				return 0;
			}
			
			float nodeFloatValue;
			NIMathUtils.TryParse(node.Value, out nodeFloatValue);
			
			return nodeFloatValue;
		}
		
		private static bool getConfigBooleanValue(string key)
		{
			JSONNode node = jsonSerializer.getJSONNode(key);

			if(node == null || node.Value == null){
				return false;
			}
			
			return Boolean.Parse(node.Value.ToLower());
		}
		
		/// <summary>
		/// A null node or null Value gives null; otherwise the node text is wrapped with
		/// Str.create, so callers of string settings must handle null.
		/// </summary>
		private static Str getConfigStringValue(string key)
		{
			JSONNode node = jsonSerializer.getJSONNode(key);
			
			if(node == null || node.Value == null){
				return null;
			}
			
			return Str.create(node.Value);
		}
		
		/// <summary>
		/// Wraps the plain string in a Str and delegates, so it finds exactly the keys LoadAll set
		/// into the int table.
		/// </summary>
		public static int GetInt(string name) {
			return GetInt(Str.create(name));
		}
		/// <summary>
		/// Searches only the int table; keys that LoadAll read as float or string are not in it,
		/// and the result for such a key comes from LookupTable.get itself.
		/// </summary>
		public static int GetInt(Str name) {
			return configIntValues.get(name);
		}
		/// <summary>
		/// Same wrapping as the int overload, but against the float table.
		/// </summary>
		public static float GetFloat(string name) {			
			return GetFloat(Str.create(name));
		}
		public static float GetFloat(Str name) {
			return configFloatValues.get(name);
		}
		public static bool GetBool(string name) {			
			return GetBool(Str.create(name));
		}
		public static bool GetBool(Str name) {
			return configBooleanValues.get(name);
		}
		/// <summary>
		/// Same wrapping, against the string table, whose entries may be null for keys with no
		/// value in the file.
		/// </summary>
		public static Str GetString(string name) {
			return GetString(Str.create(name));
		}
		public static Str GetString(Str name) {
			return configStringValues.get(name);
		}
		
		/// <summary>
		/// Relative path handed to JsonSerializer.createFromTextFile in the static constructor; it
		/// is assigned before that constructor body runs.
		/// </summary>
		private static Str KEY_CONFIG_PATH = Str.create("Config/appConfig");
        private static JsonSerializer jsonSerializer;
		/// <summary>
		/// The typed tables are keyed by the same text as the JSON keys, and only LoadAll sets
		/// entries in them.
		/// </summary>
		private static LookupTable<Str, int> configIntValues;
        private static LookupTable<Str, float> configFloatValues;
        private static LookupTable<Str, bool> configBooleanValues;
		private static LookupTable<Str, Str> configStringValues;
		/// <summary>
		/// These are the backing fields for the properties, one per loaded key. Each holds its
		/// type's default (0, 0f or null) until LoadAll assigns it.
		/// </summary>
		static int NEWBIE_MODE_3_STARS_EXTRA_TIME_;
		static int AMULET_BOOSTER_WORKER_RUNSPEED_TIME_;
		static float CHARACTER_SPEED_;
		static int TIMEOUT_BUILDING_INCOME_;
		static float BOOSTER_PRODUCTION_SPEED_AMULET_;
		static int AMULET_BOOSTER_PRODUCTION_TIME_;
		static int AMULET_BOOSTER_WORKER_JOBSPEED_TIME_;
		static int AMULET_BOOSTER_STONE_VALUE_;
		static float ACHIEVE_TOOLTIP_OFFSET_;
		static int ACHIEVE_FOUND_TIMEOUT_;
		static int AMULET_BOOSTER_LEVELUP_TIME_;
		static int AMULET_BOOSTER_WORKER_ADD_TIME_;
		static int BOOSTER_WORKER_ADD_;
		static int MAP_INFO_POPUP_SHOW_TIMEOUT_;
		static Str AMULET_BOOSTER_STONE_VARIABLE_;
		static int AMULET_BOOSTER_RUNSPEED_TIME_;
		static int WORKER_IDLE_TIME_AFTER_JOB_;
		static int AMULET_BOOSTER_STONE_TIME_;
		static int MAP_INFO_POPUP_HIDE_TIMEOUT_;
		static int AMULET_BOOSTER_JOBSPEED_TIME_;
		static int MAP_INFO_POPUP_OFFSET_;
		static int BOOSTERS_COUNT_;
		static float BOOSTER_WORKER_JOBSPEED_AMULET_;
		static Str MA_WORKER_;
		static int MAX_WORKER_ICONS_TO_SHOW_;
		static int LEVEL_COMPLETED_EVENT_DELAY_;
		static int BOOSTER_WORKER_ADD_AMULET_;
		static float BOOSTER_RUNSPEED_AMULET_;
		static Str COMMENT_;
		static float BOOSTER_JOBSPEED_AMULET_;
		static int AMULET_BOOSTER_PRODUCTIONSPEED_TIME_;
		static int AMULET_BOOSTER_WOOD_VALUE_;
		static int BLINK_CRAFT_BUTTON_TIMEOUT_;
		static int AMULET_BOOSTER_GATHER_TIME_;
		static int VERTICAL_PROGRESSBAR_TIMEOUT_;
		static float BOOSTER_WORKER_RUNSPEED_AMULET_;
		static int AMULET_BOOSTER_WOOD_TIME_;
		static int HORIZONTAL_PROGRESSBAR_TIMEOUT_;
		static Str AMULET_BOOSTER_WOOD_VARIABLE_;
		static int BOOSTER_INFO_POPUP_LIFETIME_;
		static float WORKER_SPEED_;
	}
}
