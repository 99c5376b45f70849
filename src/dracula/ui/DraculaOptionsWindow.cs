/*
 * A map-game options window that adds nothing to the base OptionsWindow.
 */
using Str = ni.utils.str.Str;

namespace dracula.ui
{
	public class DraculaOptionsWindow : ni.ui.OptionsWindow
	{
	}
}
