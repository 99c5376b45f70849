/*
 * Schedules a delayed run of nested actions, with a count taken from a level string. The string
 * named by "levelString" holds name+count pairs separated by semicolons, and the pair whose name
 * equals "var" supplies the count. The callback fires right away, while the scheduled job also
 * carries it into the nested actions.
 */
using Gameplay;
using ni.collections;
using ni.entities;
using ni.game.based;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.timing;
using ni.utils;
using ni.utils.math;
using ni.utils.str;

namespace dracula.logic.features
{
    public class RepeaterAction : ActionBase
    {
	    private ItemList<ActionBase> myActions = new ItemList<ActionBase>(8);
	    private Str myLevelString;
        private Str myVar;
        /// <summary>
        /// Delay passed to the job manager before the nested actions run, read from "delayBetween"
        /// with a default of 300.
        /// </summary>
        private int delayBetweenRepeat = 300;
        
        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            myLevelString = json.getStr("levelString");
            myVar = json.getStr("var");
            delayBetweenRepeat = json.getInt("delayBetween", 300);

            JsonSerializer.Array actions = json.getArray("actions");
            if (actions != null)
            {
                for (int i = 0; i < actions.size(); i++)
                {
                    JsonSerializer actionJson = actions.getItem(i);
                    myActions.add(ActionFabric.loadFromJson(actionJson));
                }
            }
        }


        public override ActionBase createInstance()
        {
            return new RepeaterAction();
        }

        public override void process(FeatureBase feature, Entity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                Str s = LevelObject.getLevelObject().getLevelString(myLevelString);
                if (s != Str.Empty)
                {
                    // Example: "a+3;b+5" with var "b" splits into "a+3" and "b+5". The second
                    // gives vars {"b", "5"}, and 5 is parsed and passed to addDelayed. Only the
                    // first matching pair is used.
                    string[] strings = s.String.Split(';');
                    foreach (var stringItems in strings)
                    {
                        // A pair without '+' yields a single element, so reaching vars[1] requires
                        // the matching entry to contain one.
                        string[] vars = stringItems.Split('+');
                        if (vars[0] == myVar.ToString())
                        {

                            GameContext.gameplayJobManager.addDelayed(delayBetweenRepeat, delegate { processAllActions(feature, myActions, entity, complete); }, "RepeaterAction", true, NIMathUtils.ParseToInt(vars[1]));
                            break;
                        }
                    }
                }
            }
            // Completes without waiting for the scheduled run, and also completes when the
            // conditions fail or no pair matches.
            complete();
        }
    }
}
