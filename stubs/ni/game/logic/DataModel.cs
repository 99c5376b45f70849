// Stand-in for the ni framework's game data model: the game's resources and their icons, read from a config file in Resources.
using System.Collections.Generic;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic
{
	public partial class ResourceInfo
	{
		private readonly Str myName;
		private readonly Str myIcon;
		private readonly Str myIcon2;

		public ResourceInfo(Str name, Str icon, Str icon2)
		{
			myName = name;
			myIcon = icon;
			myIcon2 = icon2;
		}

		public Str getName()
		{
			return myName;
		}

		public Str getIcon()
		{
			return myIcon;
		}

		/// <summary>The small icon shown in panels and popups.</summary>
		public Str getIcon2()
		{
			return myIcon2;
		}
	}

	public partial class DataModel
	{
		private readonly Dictionary<Str, ResourceInfo> myResources = new Dictionary<Str, ResourceInfo>();

		/// <param name="resourcesPath">a config { "name": { "icon", "icon2" } } in Resources</param>
		public DataModel(Str resourcesPath)
		{
			var json = resourcesPath == null ? null : JsonSerializer.createFromTextFile(resourcesPath, true);
			if (json == null)
			{
				return;
			}
			foreach (var entry in json.Node)
			{
				var resource = json.getObject(entry.Key);
				var name = Str.create(entry.Key);
				myResources[name] = new ResourceInfo(name, resource.getStr("icon", name), resource.getStr("icon2", name));
			}
		}

		/// <summary>The resource's info; an unknown resource shows its own name as icon.</summary>
		public ResourceInfo getResource(Str name)
		{
			ResourceInfo info;
			return myResources.TryGetValue(name, out info) ? info : new ResourceInfo(name, name, name);
		}
	}

	/// <summary>The running game: its data model.</summary>
	public partial class GameInstance
	{
		private readonly DataModel myDataModel;

		public GameInstance(DataModel dataModel)
		{
			myDataModel = dataModel;
		}

		public DataModel getGameDataModel()
		{
			return myDataModel;
		}
	}
}
