/*
 * Object factory for DraculaMapWindow that passes two fixed flags to the base factory.
 */
using ni.game.based;

namespace dracula.ui
{
    public class DraculaMapWindowFabric : BaseObjectFabric<DraculaMapWindow>
    {
        public DraculaMapWindowFabric() : base(false, true)
        {

        }
    }
}
