/*
 * Supplies the base player-change window with this game's child object names, window paths from
 * GameRules, profile button and font style names, the item template path and a zero gap between
 * player entries. Only constants are set here; all behavior stays in ChangePlayerWindow.
 */
using ni.ui;
using ni.utils;
using ni.utils.str;
using Gameplay;

namespace dracula.ui
{
    public class DraculaChangePlayerWindow : ChangePlayerWindow
    {
        protected override void setConstants()
        {
            mySlideAreaName = "NISlideAreaNew";
            mySelectPlayerButtonName = "SelectPlayerButton";
            myDeletePlayerButtonName = "DeletePlayerButton";
            myCreatePlayerButtonName = "CreatePlayerButton";

            myDeletePlayerWindowPath = GameRules.DeletePlayerWindowPath();
            myCreatePlayerWindowPath1 = GameRules.CreatePlayerWindowPath1();
            myInfoWindowPath = GameRules.InfoWindowPath();
            myProfileActiveButtonName = Str.create("btnprofileactive");
            myProfileNotActiveButtonName = Str.create("btnprofilenoactive");
            // Active and inactive profiles use the same font style string, so they differ only by
            // button resource.
            myProfileActiveFontStyleName = Str.create("BrushtypeSemiboldBlue38");
            myProfileNotActiveFontStyleName = Str.create("BrushtypeSemiboldBlue38");
            myPlayerNameItemTemplatePath = "Data/Windows/PlayerNameItem";
            myPlayerNameItemGap = 0.0f;
        }
    }
}
