// Stand-in for the ni framework's tutorial boxes, closing part: a click on a box closes it (the tutorial is over).
namespace ni.game.tutorial
{
	public partial class BaseTutorialWindow
	{
		public override void click()
		{
			destroy();
		}
	}
}
