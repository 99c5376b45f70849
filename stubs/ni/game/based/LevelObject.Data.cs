// Stand-in for the ni framework's level data: name, times, tasks, properties, variables, buildings, dialogs and scripts read from the level's JSON, and the level's start (first click) and time.
using System;
using System.Collections.Generic;
using Gameplay;
using ni.entities;
using ni.events;
using ni.game.briefings;
using ni.game.logic;
using ni.manuscript;
using ni.serialization;
using ni.timing;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
	public partial class LevelObject
	{
		private bool myIsCompleted;

		/// <summary>Called by the transitions once the level's data is read and the level is the screen.</summary>
		public virtual void onLoaded()
		{
		}

		public bool isCompleted()
		{
			return myIsCompleted;
		}

		public void setCompleted(bool isCompleted)
		{
			myIsCompleted = isCompleted;
		}

		/// <summary>This game's levels have no comics before or after them.</summary>
		public object getForewordComics()
		{
			return null;
		}

		public string getAfterwordComics()
		{
			return null;
		}
	}
}

namespace ni.game.logic
{
	using ni.game.based;

	/// <summary>A level task: done when its variable compares to its value by its op (e.g. wood >= 10).</summary>
	public partial class Task
	{
		public delegate void OnChangeStateDelegate(bool isCompleted);
		public delegate void TriggerEventDelegate(TriggerEvent evt);

		public partial class SubCondition
		{
			private readonly CalcVarBase myVariable;
			private readonly string myOp;
			private readonly float myValue;

			public SubCondition(CalcVarBase variable, string op, float value)
			{
				myVariable = variable;
				myOp = op;
				myValue = value;
			}

			public CalcVarBase getCalcVar()
			{
				return myVariable;
			}

			public string getOp()
			{
				return myOp;
			}

			public IComparable getValue()
			{
				return myValue;
			}

			public bool isTrue()
			{
				var value = myVariable.getFloatValue();
				return myOp == "==" ? value == myValue : myOp == "<=" ? value <= myValue : value >= myValue;
			}
		}

		private readonly Str myName;
		private readonly SubCondition myCondition;
		private bool myIsComplete;
		private ulong myListenerId;
		private readonly List<OnChangeStateDelegate> myStateDelegates = new List<OnChangeStateDelegate>();
		private readonly List<TriggerEventDelegate> myTriggerDelegates = new List<TriggerEventDelegate>();

		/// <summary>Reads "name" (text key), "variable", "op" (default ">=") and "value".</summary>
		public Task(JsonSerializer json)
		{
			myName = json.getStr("name");
			myCondition = new SubCondition(GameContext.gameVariableRegistry.getVariable(json.getStr("variable")), json.getString("op", ">="), json.getFloat("value"));
		}

		public Str getLocalizedName()
		{
			return myName;
		}

		public SubCondition getSubCondition(int index)
		{
			return myCondition;
		}

		public bool isComplete()
		{
			return myIsComplete;
		}

		/// <summary>Follows the variable: each change is a trigger event; the state changes when the condition does.</summary>
		public void startListening(ActionCallback onChanged)
		{
			myListenerId = myCondition.getCalcVar().addValueListener((calcVar, oldValue, newValue) =>
			{
				foreach (var handler in myTriggerDelegates.ToArray())
				{
					handler(new TriggerEvent(myCondition));
				}
				if (myCondition.isTrue() != myIsComplete)
				{
					myIsComplete = !myIsComplete;
					foreach (var handler in myStateDelegates.ToArray())
					{
						handler(myIsComplete);
					}
					onChanged();
				}
			});
			myIsComplete = myCondition.isTrue();
		}

		public void stopListening()
		{
			myCondition.getCalcVar().removeValueListener(myListenerId);
		}

		public OnChangeStateDelegate addOnChangeStateDelegate(OnChangeStateDelegate handler)
		{
			myStateDelegates.Add(handler);
			return handler;
		}

		public void removeOnChangeStateDelegate(OnChangeStateDelegate handler)
		{
			myStateDelegates.Remove(handler);
		}

		public TriggerEventDelegate addTriggerEventDelegate(TriggerEventDelegate handler)
		{
			myTriggerDelegates.Add(handler);
			return handler;
		}

		public void removeTriggerEventDelegate(TriggerEventDelegate handler)
		{
			myTriggerDelegates.Remove(handler);
		}
	}

	/// <summary>A task's variable changed.</summary>
	public partial class TriggerEvent : AbstractEvent
	{
		public readonly Task.SubCondition TRIGGER_SUB_CONDITION;

		public TriggerEvent(Task.SubCondition subCondition)
		{
			TRIGGER_SUB_CONDITION = subCondition;
		}
	}

	public partial class EELevelObject
	{
		public static float myCharacterJobSpeedCoeff = 1f;
		public static float myCharacterRunSpeedCoeff = 1f;
		public static float myWorkerJobSpeedCoeff = 1f;
		public static float myWorkerRunSpeedCoeff = 1f;

		private static readonly Str str_levelTime = Str.create("levelTime");
		private Str myLevelName;
		private float myMaxTime;
		private float myStartTime = -1f;
		private readonly List<Task> myTasks = new List<Task>();
		private readonly List<Variable> myProperties = new List<Variable>();
		private readonly Dictionary<Str, object> myPropertyValues = new Dictionary<Str, object>();
		private readonly Dictionary<string, Dialog> myDialogs = new Dictionary<string, Dialog>();
		private JsonSerializer.Array myBuildings;
		public List<Manuscript> myScripts = new List<Manuscript>();
		public BaseObject GridgroundLayer;
		public bool myWaitForFirstClick;

		protected virtual bool isReadyToStart() { return true; }
		public virtual void setReadyToStart(bool value) { }
		protected virtual bool isPauseListenerAlive() { return false; }

		/// <summary>Reads "name", "maxTime", "tasks", "properties" {name: value}, "variables" [{name, group, value}], "buildings" (descriptors with "x", "y", "sequence"), "dialogs" {name: [frames]}, "scripts" [{type, commands}].</summary>
		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			myLevelName = js.getStr("name", Str.create(js.getInt("levelNum").ToString()));
			myMaxTime = js.getFloat("maxTime");
			var variables = js.getArray("variables");
			var levelVariables = new HashSet<Str>();
			for (int i = 0; variables != null && i < variables.size(); i++)
			{
				var variable = variables.getItem(i);
				levelVariables.Add(GameContext.gameVariableRegistry.defineVariable(variable.getStr("name"), variable.getInt("value"), variable.getStr("group")).getName());
			}
			addDestroyHandler(() => GameContext.gameVariableRegistry.removeVariables(v => levelVariables.Contains(v.getName())));
			GameContext.objectsManager.loadCraftRecipes(js.getArray("craftRecipes")); // the level's craft recipes (see CraftRecipe.loadFromJson)
			var tasks = js.getArray("tasks");
			for (int i = 0; tasks != null && i < tasks.size(); i++)
			{
				myTasks.Add(new Task(tasks.getItem(i)));
			}
			var properties = js.getObject("properties");
			if (properties != null)
			{
				foreach (var pair in properties.Node)
				{
					var name = Str.create(pair.Key);
					myProperties.Add(new Variable(name));
					myPropertyValues[name] = (long)properties.getInt(pair.Key);
				}
			}
			var dialogs = js.getObject("dialogs");
			if (dialogs != null)
			{
				foreach (var pair in dialogs.Node)
				{
					myDialogs[pair.Key] = readDialog(dialogs.getArray(pair.Key));
				}
			}
			var scripts = js.getArray("scripts");
			for (int i = 0; scripts != null && i < scripts.size(); i++)
			{
				myScripts.Add(new Manuscript(scripts.getItem(i)));
			}
			myBuildings = js.getArray("buildings");
			readPlayData(js);
			GridgroundLayer = createObject<BaseObject>(this, true);
			GridgroundLayer.name = "GridgroundLayer";
			listenEvents<MouseClickEvent>(evt => onFirstClick());
			base._unSerializeImpl(js, isInitializedFromAwake);
		}

		private static Dialog readDialog(JsonSerializer.Array frames)
		{
			var result = new List<DialogFrame>();
			for (int i = 0; i < frames.size(); i++)
			{
				var frame = frames.getItem(i);
				result.Add(new DialogFrame
				{
					myBackgroundRes = frame.getStr("background"),
					myLeftRes = frame.getStr("left"),
					myRightRes = frame.getStr("right"),
					myLeftText = frame.getString("leftText"),
					myRightText = frame.getString("rightText")
				});
			}
			return new Dialog(result);
		}

		/// <summary>The buildings become entities of their roles, placed at their positions; then the scripts start.</summary>
		public override void onLoaded()
		{
			for (int i = 0; myBuildings != null && i < myBuildings.size(); i++)
			{
				var building = myBuildings.getItem(i);
				var descriptor = new GameObjectDescriptor();
				descriptor.loadFromJson(building);
				GameContext.objectsManager.registerDescriptor(descriptor);
				var entity = GameContext.objectsManager.createAndBindEntity(descriptor.getRole());
				var art = entity.getComponent<EntityView>(EntityView.typeId).getAnimator();
				art.name = descriptor.getName().String;
				art.setSequence(building.getStr("sequence")); // the sequence its art starts in (none if not said)
				art.setEntity((EntityObject)entity);
				art.addCollider();
				GameContext.objectsManager.applyRoleTypeHandler(entity);
				GridgroundLayer.addChild(art);
				entity.getComponent<BaseObjectComponent>(BaseObjectComponent.typeId).setPosition(
					new Vector3(building.getFloat("x"), building.getFloat("y"), 0f));
			}
			foreach (var script in myScripts)
			{
				script.start();
			}
		}

		/// <summary>The first click after the start text starts the gameplay: the game unpauses.</summary>
		private void onFirstClick()
		{
			if (myWaitForFirstClick && !isReadyToStart() && isPauseListenerAlive())
			{
				myWaitForFirstClick = false;
				myStartTime = Clock.GetTime();
				Clock.setPaused(false);
				GameContext.eventsManager.fireEvent(new GamePauseEvent(false));
			}
		}

		public bool isStarted()
		{
			return myStartTime >= 0f;
		}

		/// <summary>While the gameplay runs, the variable "levelTime" counts its seconds.</summary>
		public override void Update()
		{
			base.Update();
			if (isStarted() && !isCompleted())
			{
				GameContext.gameVariableRegistry.getVariable(str_levelTime).setValue((int)getPlayTime());
			}
		}

		public float getPlayTime()
		{
			return isStarted() ? Clock.GetTime() - myStartTime : 0f;
		}

		public string getLevelName()
		{
			return myLevelName.String;
		}

		public float getLevelMaxTime()
		{
			return myMaxTime;
		}

		public int getTasksCount()
		{
			return myTasks.Count;
		}

		public Task getTask(int index)
		{
			return myTasks[index];
		}

		/// <summary>Tasks not done first.</summary>
		public void sortTasks()
		{
			var sorted = myTasks.FindAll(task => !task.isComplete());
			sorted.AddRange(myTasks.FindAll(task => task.isComplete()));
			myTasks.Clear();
			myTasks.AddRange(sorted);
		}

		/// <summary>The tasks follow their variables; when all are done the "levelCompleted" trigger fires.</summary>
		public void startTasksListening()
		{
			foreach (var task in myTasks)
			{
				task.startListening(() =>
				{
					if (myTasks.TrueForAll(t => t.isComplete()) && !isCompleted())
					{
						GameContext.eventsManager.fireEvent(new TriggerCompletedEvent("levelCompleted"));
					}
				});
			}
			addDestroyHandler(() => myTasks.ForEach(task => task.stopListening()));
		}

		public List<Variable> getProperties()
		{
			return myProperties;
		}

		public object getPropertyValue(Str name)
		{
			object value;
			return myPropertyValues.TryGetValue(name, out value) ? value : null;
		}

		public Dialog getDialog(string name)
		{
			Dialog dialog;
			return myDialogs.TryGetValue(name, out dialog) ? dialog : null;
		}

		/// <summary>Production of the buildings of the role runs faster by the coefficient.</summary>
		public void applyProductionSpeedBooster(float coeff, Str role)
		{
			var entities = GameContext.objectsManager.getEntitiesWithRole(role);
			if (entities == null)
			{
				return;
			}
			foreach (var entity in entities)
			{
				entity.getComponent<BlackboardComponent>(BlackboardComponent.typeId).blackboard.setParameter(Str.create("productionSpeed"), coeff);
			}
		}
	}
}

namespace ni.utils.calc
{
	/// <summary>A named level property.</summary>
	public partial class Variable
	{
		private readonly Str myName;

		public Variable(Str name)
		{
			myName = name;
		}

		public Str getName()
		{
			return myName;
		}
	}
}
