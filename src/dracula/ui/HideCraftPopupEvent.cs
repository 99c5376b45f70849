/*
 * Empty event that LevelCraftPopup fires from onHide for tooltip listeners.
 */
using ni.events;

namespace dracula.ui
{
    public class HideCraftPopupEvent : AbstractEvent
    { 
    }
}
