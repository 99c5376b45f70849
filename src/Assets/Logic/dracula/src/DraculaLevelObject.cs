/*
 * Level object that, when prepared for the editor, ignores both given sizes and prepares its
 * structure with null.
 */
using ni.game.based;
using ni.game.logic;

namespace dracula
{
    /**
     * Object on the level
     */
    public class DraculaLevelObject : LevelObject
    {
        public override void prepareForEditor(int xSize, int ySize)
        {
            prepareStructure(null);
        }
    }
}
