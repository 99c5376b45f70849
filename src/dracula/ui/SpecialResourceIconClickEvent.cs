/*
 * Fired when a hoverable special resource icon is left-clicked, carrying the icon object and the
 * name of the variable it shows.
 */
using ni.events;
using ni.game.based;
using ni.utils.str;

namespace dracula.ui
{
    public class SpecialResourceIconClickEvent : AbstractEvent
    {
        public MeshAnimatorObject icon;
        public Str varName;

        public SpecialResourceIconClickEvent(MeshAnimatorObject icon, Str varName)
        {
            this.icon = icon;
            this.varName = varName;
        }
    }
}
