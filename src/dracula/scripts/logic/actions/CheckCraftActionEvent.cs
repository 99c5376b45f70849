using System.Collections.Generic;
using ni.events;
using ni.utils;
using ni.utils.str;

namespace dracula.logic.actions
{
    /**
     * A craft check found a craft done: what it cost and what it made, as resource names and amounts.
     */
    public class CheckCraftActionEvent : AbstractEvent
    {
        public readonly List<Pair<Str, int>> cost;
        public readonly List<Pair<Str, int>> result;

        public CheckCraftActionEvent(List<Pair<Str, int>> cost, List<Pair<Str, int>> result)
        {
            this.cost = cost;
            this.result = result;
        }
    }
}
