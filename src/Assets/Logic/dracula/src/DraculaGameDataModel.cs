using ni.game.logic;
using ni.utils.str;

namespace dracula
{
    /**
     * The game's data: its resources and their icons (Config/resources).
     */
    public class DraculaGameDataModel : DataModel
    {
        private static readonly Str str_resourcesConfigPath = Str.create("Config/resources");

        public DraculaGameDataModel() : base(str_resourcesConfigPath)
        {
        }
    }
}
