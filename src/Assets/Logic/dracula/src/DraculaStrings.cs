/*
 * Holds shared Str instances for message parameters, resource names, icon and particle names and
 * other identifiers. They are created once when the class is initialized, so callers reuse them
 * instead of calling Str.create on each access. Names ending in Key hold percent-delimited
 * placeholder tokens, and the rest hold plain identifiers. BuildingInfoPopup reads the resource
 * names, the seconds key and the sourcesico4 icon from here.
 */
using ni.utils.str;

namespace dracula
{
    /**
     * Хранение строковых значений как Str, чтобы не создавать их каждый раз при обращении.
     */
    public static class DraculaStrings
    {
        // parameters used in messages
        public static readonly Str str_digitGroupingSymbolKey = Str.create("%digit_grouping_symbol%");
        public static readonly Str str_newbie = Str.create("newbie");
        public static readonly Str str_expert = Str.create("expert");
        public static readonly Str str_relax = Str.create("relax");
        public static readonly Str str_boosterUpgradeProduction = Str.create("boosterUpgradeProduction");

        public static readonly Str str_item = Str.create("item");
        public static readonly Str str_building = Str.create("building");

        /// <summary>
        /// Resource names. BuildingInfoPopup passes gold, food, stone, people and favor to
        /// ResourceItem, and to LogicHelper.getIconName when looking up their icons.
        /// </summary>
        public static readonly Str str_gold = Str.create("gold");
        public static readonly Str str_food = Str.create("food");
        public static readonly Str str_wood = Str.create("wood");
        public static readonly Str str_money = Str.create("money");
        public static readonly Str str_bone = Str.create("bone");
        public static readonly Str str_fuel = Str.create("fuel");
        public static readonly Str str_stone = Str.create("stone");
        public static readonly Str str_people = Str.create("people");
        public static readonly Str str_favor = Str.create("favor");

        /// <summary>
        /// Passed to the translation manager by BuildingInfoPopup, and the result is appended to
        /// production times in whole seconds.
        /// </summary>
        public static readonly Str str_secondsKey = Str.create("%seconds%");

        /// <summary>
        /// Explicit icon for production-time items, which carry no resource name for an icon
        /// lookup.
        /// </summary>
        public static readonly Str str_sourcesico4 = Str.create("sourcesico4");

        public static readonly Str str_arrivedActorsCount = Str.create("arrivedActorsCount");

        /// <summary>
        /// The stored value is zombiinbase, not the field name, and lookups use the value.
        /// </summary>
        public static readonly Str str_baseheadicon = Str.create("zombiinbase");

        public static readonly Str str_achievementslights = Str.create("achievementslights");

        // форматные строки
        public static readonly Str str_taskTemplateKey = Str.create("%taskTemplate%");

        public static readonly Str str_workerbase = Str.create("workerbase");

        public static readonly Str str_workCompletedParticleName = Str.create("star0");

        public static readonly Str str_potionfly = Str.create("potionfly");

        public static readonly Str str_chestOpened = Str.create("chestOpened");
        public static readonly Str str_mirrorDestroyed = Str.create("mirrorDestroyed");

        public static readonly Str str_searched_magictower = Str.create("searched.magictower");
    }
}
