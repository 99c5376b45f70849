/*
 * Groups conditions so they pass only together. Each Condition adds itself to its block when
 * constructed, and a check started from any condition evaluates the whole block.
 */
using System.Collections.Generic;

namespace ni.game.logic.features
{
    public class ConditionBlock
    {
        public readonly List<Condition> myConditions = new List<Condition>();

        /// <summary>
        /// Stops at the first failing condition. An empty block returns true.
        /// </summary>
        public bool checkAllConditions()
        {
            for (int i = 0; i < myConditions.Count; i++)
            {
                if (!myConditions[i].check())
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class Condition
    {
        public readonly ConditionDelegate check;
        private readonly ConditionBlock myConditionBlock;
        private bool myIsChecking;
        public utils.str.Str type;

        public Condition(ConditionBlock conditionBlock, ConditionDelegate checkDelegate = null)
        {
            myConditionBlock = conditionBlock;
            myConditionBlock.myConditions.Add(this);
            if (checkDelegate != null)
            {
                check = checkDelegate;
            }
            else
            {
                // The default check is true only while this same condition runs
                // checkAllConditions. For example, with default conditions A and B,
                // A.checkAllConditions returns false because B fails.
                check = () => { return myIsChecking; };
            }
        }

        public bool checkAllConditions()
        {
            myIsChecking = true;
            var result = myConditionBlock.checkAllConditions();
            myIsChecking = false;
            return result;
        }
    }
}
