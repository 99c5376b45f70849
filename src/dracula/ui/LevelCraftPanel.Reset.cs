using System.Collections.Generic;
using ni.utils.str;

namespace dracula.ui
{
    public partial class LevelCraftPanel
    {
        /**
         * Stops following the special resources and removes their components: the panel is empty until the next level loads.
         */
        private void reset()
        {
            for (int i = 0; i < myUpdaters.Count; ++i)
            {
                myUpdaters[i].release();
            }
            myUpdaters.Clear();
            myVariables = null;

            foreach (Str varName in new List<Str>(mySpecialResourceList))
            {
                removeSpecialResourceComponent(varName);
            }
            currentlyDisplayed = 0;
        }
    }
}
