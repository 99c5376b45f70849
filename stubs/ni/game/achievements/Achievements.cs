// Stand-in for the ni framework's achievements: the list from the achieve config, completion kept in the player's profile, completion by counted events or by a variable reaching its count while listening, and the queue of achievements to show.
using System.Collections.Generic;
using Gameplay;
using ni.events;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.serialization;
using ni.utils.str;

namespace ni.game.achievements
{
	public partial class Achieve
	{
		private readonly int myId;
		private readonly string myNameKey;
		private readonly string myDescriptionKey;
		private readonly Str myIcon;
		internal readonly string myEvent;
		internal readonly Str myVariable;
		internal readonly int myCount;
		internal int myProgress;

		internal Achieve(int id, JsonSerializer js)
		{
			myId = id;
			myNameKey = js.getString("name");
			myDescriptionKey = js.getString("description");
			myIcon = js.getStr("icon");
			myEvent = js.getString("event");
			myVariable = js.getStr("variable");
			myCount = js.getInt("count", 1);
		}

		public int getId()
		{
			return myId;
		}

		public string getNameKey()
		{
			return myNameKey;
		}

		public string getDescriptionKey()
		{
			return myDescriptionKey;
		}

		public Str getIcon()
		{
			return myIcon;
		}

		public bool getCompleted()
		{
			return GameContext.userProfiles.getValue(AchieveManager.profileKey(myId), false);
		}
	}

	public static partial class AchieveManager
	{
		private static readonly List<Achieve> myAchieves = new List<Achieve>();
		private static readonly Queue<Achieve> myShowQueue = new Queue<Achieve>();
		private static readonly List<System.Action> myUnlisteners = new List<System.Action>();

		internal static string profileKey(int id)
		{
			return "ACHIEVE_COMPLETED_" + id;
		}

		/// <summary>Reads the achievements from Resources/&lt;path&gt;.json ("achieves": name, description, icon, event or variable, count).</summary>
		public static void loadConfig(string path)
		{
			myAchieves.Clear();
			myShowQueue.Clear();
			var list = JsonSerializer.createFromTextFile(Str.create(path), true).getArray("achieves");
			for (int i = 0; i < list.size(); i++)
			{
				myAchieves.Add(new Achieve(i, list.getItem(i)));
			}
		}

		public static int getAchievesCount()
		{
			return myAchieves.Count;
		}

		public static Achieve getAchieve(int id)
		{
			return id >= 0 && id < myAchieves.Count ? myAchieves[id] : null;
		}

		public static int getCompletedAchievesCount()
		{
			return myAchieves.FindAll(a => a.getCompleted()).Count;
		}

		/// <summary>Marks it completed for the current player; a newly completed one is queued to show when asked.</summary>
		public static void setAchieveCompleted(int id, bool show)
		{
			var achieve = getAchieve(id);
			if (achieve == null || achieve.getCompleted())
			{
				return;
			}
			GameContext.userProfiles.setValue(profileKey(id), true);
			if (show)
			{
				myShowQueue.Enqueue(achieve);
				GameContext.eventsManager.fireEvent(new ActionEvent("showAchieveWindow"));
			}
		}

		public static bool isShowQueueEmpty()
		{
			return myShowQueue.Count == 0;
		}

		public static Achieve getAchieveToShow()
		{
			return myShowQueue.Count > 0 ? myShowQueue.Dequeue() : null;
		}

		/// <summary>Counts each achievement's event (an action or a trigger) until its count completes it; one of a variable completes when the variable reaches its count.</summary>
		public static void startListen(int levelNumber)
		{
			stopListen();
			var actions = GameContext.eventsManager.registerListener<ActionEvent>(evt => countEvent(evt.ACTION));
			var triggers = GameContext.eventsManager.registerListener<TriggerCompletedEvent>(evt => countEvent(evt.TRIGGER_ACTION));
			myUnlisteners.Add(actions.unlisten);
			myUnlisteners.Add(triggers.unlisten);
			foreach (var achieve in myAchieves.FindAll(a => a.myVariable != null && !a.getCompleted()))
			{
				var variable = GameContext.gameVariableRegistry.getVariable(achieve.myVariable);
				ulong id = variable.addValueListener((calcVar, oldValue, newValue) =>
				{
					if (newValue >= achieve.myCount)
					{
						setAchieveCompleted(achieve.getId(), true);
					}
				});
				myUnlisteners.Add(() => variable.removeValueListener(id));
			}
		}

		public static void stopListen()
		{
			foreach (var unlisten in myUnlisteners)
			{
				unlisten();
			}
			myUnlisteners.Clear();
		}

		private static void countEvent(string eventName)
		{
			foreach (var achieve in myAchieves.ToArray())
			{
				if (achieve.myEvent == eventName && !achieve.getCompleted() && ++achieve.myProgress >= achieve.myCount)
				{
					setAchieveCompleted(achieve.getId(), true);
				}
			}
		}

		public static void save(string path)
		{
			GameContext.userProfiles.save(true);
		}

		/// <summary>For a (new) current player: counting starts over and nothing waits to show; what the player completed stays in the profile.</summary>
		public static void reset(string path)
		{
			foreach (var achieve in myAchieves)
			{
				achieve.myProgress = 0;
			}
			myShowQueue.Clear();
		}
	}
}
