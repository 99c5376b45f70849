// Stand-in for the ni framework's manuscript (level script) engine: commands by name from registered expression factories; execution can be held back and resumed.
using System.Collections.Generic;
using ni.game.based;
using ni.game.tutorial;
using ni.manuscript.expressions;

namespace ni.manuscript.expressions
{
	public interface IManuscriptExpression
	{
		string getName();
		IManuscriptExpression create();
		void execute(string[] args);
	}
}

namespace ni.manuscript.expressions.functions
{
	/// <summary>Script command "&lt;name&gt; text": opens a tutorial message box with the text.</summary>
	public partial class OpenTutorialBox : IManuscriptExpression
	{
		private readonly string myName;
		protected BaseTutorialWindow myMessageWindow;

		public OpenTutorialBox(string name)
		{
			myName = name;
		}

		public string getName()
		{
			return myName;
		}

		public virtual IManuscriptExpression create()
		{
			return new OpenTutorialBox(myName);
		}

		protected virtual void createMessageBox()
		{
			myMessageWindow = (BaseTutorialWindow)BaseObject.createObject(Gameplay.GameContext.getBootManager().getTutorialWindowClass(), null, true, true);
		}

		public void execute(string[] args)
		{
			createMessageBox();
			myMessageWindow.setTutorialText(args.Length > 0 ? args[0] : string.Empty);
			myMessageWindow.setup(null);
		}
	}
}

namespace ni.manuscript
{
	public partial class Manuscript
	{
		private static readonly Dictionary<string, IManuscriptExpression> myFactories = new Dictionary<string, IManuscriptExpression> { { "tutorialBox", new expressions.functions.OpenTutorialBox("tutorialBox") } };

		public static void addFactoryClass(IManuscriptExpression factory)
		{
			myFactories[factory.getName()] = factory;
		}

		/// <summary>Runs a command by name with its arguments (now, or when execution is allowed again).</summary>
		public static void execute(string command, params string[] args)
		{
			ManuscriptEngine.run(() => myFactories[command].create().execute(args));
		}
	}

	public static partial class ManuscriptEngine
	{
		private static bool myIsExecutionAllowed = true;
		private static readonly Queue<System.Action> myPending = new Queue<System.Action>();

		public static void allowExecution(bool isAllowed)
		{
			myIsExecutionAllowed = isAllowed;
			while (myIsExecutionAllowed && myPending.Count > 0)
			{
				myPending.Dequeue()();
			}
		}

		internal static void run(System.Action command)
		{
			if (myIsExecutionAllowed)
			{
				command();
			} else
			{
				myPending.Enqueue(command);
			}
		}
	}
}
