/*
 * Authors window whose back button keeps the base layout, since the position hook is overridden to
 * do nothing.
 */
using ni.ui;
using ni.game.based;

namespace dracula.ui
{
    public class DraculaAuthorsWindow : AuthorsWindow
    {
        protected override void setBackButtonPosition()
        {
            
        }
    }
}
