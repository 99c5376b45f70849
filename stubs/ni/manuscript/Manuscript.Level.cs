// Stand-in for the ni framework's level scripts: a script of a type runs its commands in order; scripts of a type can be switched off.
using System.Collections.Generic;
using ni.manuscript.expressions;
using ni.serialization;
using ni.timing;
using ni.utils.str;

namespace ni.manuscript
{
	public delegate void AfterCommandExecute(Manuscript manuscript, IManuscriptExpression expression);

	public partial class Manuscript
	{
		private Str myType;
		private readonly List<string[]> myCommands = new List<string[]>();
		private int myCurrentCommand;
		private readonly List<AfterCommandExecute> myAfterCommandDelegates = new List<AfterCommandExecute>();
		private readonly List<ActionCallback> myCompletedListeners = new List<ActionCallback>();

		/// <summary>Reads "type" and "commands": [["name", "arg" ...] ...].</summary>
		public Manuscript(JsonSerializer json)
		{
			myType = json.getStr("type");
			foreach (var command in json.Node["commands"].AsArray())
			{
				var parts = new List<string>();
				foreach (var part in command.AsArray())
				{
					parts.Add((string)part);
				}
				myCommands.Add(parts.ToArray());
			}
		}

		public Str getType()
		{
			return myType;
		}

		public void setType(Str type)
		{
			myType = type;
		}

		public int getCurrentCommand()
		{
			return myCurrentCommand;
		}

		public void setCurrentCommand(int index)
		{
			myCurrentCommand = index;
		}

		/// <summary>Index of the first "endTutorial" command; -1 without one.</summary>
		public int getLibraryEndTutorialCommandFirstIndex()
		{
			return myCommands.FindIndex(command => command[0] == "endTutorial");
		}

		public void addAfterCommandExecuteDelegate(AfterCommandExecute handler)
		{
			myAfterCommandDelegates.Add(handler);
		}

		public void addCompletedListener(ActionCallback listener)
		{
			myCompletedListeners.Add(listener);
		}

		/// <summary>Runs the commands from the current one, while scripts of its type are enabled.</summary>
		public void start()
		{
			while (myCurrentCommand < myCommands.Count && ManuscriptEngine.isEnabledScriptsForType(myType))
			{
				var command = myCommands[myCurrentCommand];
				IManuscriptExpression factory;
				if (myFactories.TryGetValue(command[0], out factory))
				{
					var expression = factory.create();
					expression.execute(command.Length > 1 ? command[1..] : new string[0]);
					foreach (var handler in myAfterCommandDelegates.ToArray())
					{
						handler(this, expression);
					}
				}
				myCurrentCommand++;
			}
			if (myCurrentCommand >= myCommands.Count)
			{
				endOfScript();
			}
		}

		public void endOfScript()
		{
			myCurrentCommand = myCommands.Count;
			foreach (var listener in myCompletedListeners.ToArray())
			{
				listener();
			}
			myCompletedListeners.Clear();
		}
	}

	public static partial class ManuscriptEngine
	{
		private static readonly HashSet<Str> myDisabledTypes = new HashSet<Str>();

		public static bool isEnabledScriptsForType(Str type)
		{
			return !myDisabledTypes.Contains(type);
		}

		public static void enableScriptsForType(Str type, bool isEnabled)
		{
			if (isEnabled)
			{
				myDisabledTypes.Remove(type);
			} else
			{
				myDisabledTypes.Add(type);
			}
		}
	}
}
