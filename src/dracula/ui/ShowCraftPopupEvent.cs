/*
 * Asks LevelCraftPopup to show the recipes of craftRecipeType at world height y; repeating the
 * shown type closes it.
 */
using ni.events;
using ni.utils.str;

namespace dracula.ui
{
    public class ShowCraftPopupEvent : AbstractEvent
    {
        public Str craftRecipeType;
        public float y;

        public ShowCraftPopupEvent(Str craftRecipeType, float y)
        {
            this.craftRecipeType    = craftRecipeType;
            this.y                  = y;
        }
    }
}
