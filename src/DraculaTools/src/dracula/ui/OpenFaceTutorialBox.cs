/*
 * Script expression that opens the tutorial message box in its face variant: it registers under
 * the name "faceTutorialBox" and builds a FaceTutorialBox when the base asks for its window.
 */
using dracula.ui;
using ni.game.based;
using ni.manuscript;
using ni.manuscript.expressions;
using ni.manuscript.expressions.functions;

namespace dracula.manuscript
{
	public class OpenFaceTutorialBox : OpenTutorialBox
	{
		public OpenFaceTutorialBox() : base("faceTutorialBox")
		{
		}

		public override IManuscriptExpression create()
		{
			return new OpenFaceTutorialBox();
		}

		protected override void createMessageBox()
		{
			myMessageWindow = BaseObject.createObject<FaceTutorialBox>(null, true);
		}
	}
}
