// Stand-in for the ni framework's level object: the level being played, its number, level strings and star times, read from its data.
using System.Collections.Generic;
using ni.entities;
using ni.serialization;
using ni.utils.str;

namespace ni.game.based
{
	public partial class LevelObject : BaseObject
	{
		private static LevelObject myLevelObject;
		private int myLevelNum;
		private readonly float[] myStarsTimes = new float[3];
		private readonly Dictionary<Str, Str> myLevelStrings = new Dictionary<Str, Str>();

		/// <summary>The level whose data was loaded last.</summary>
		public static LevelObject getLevelObject()
		{
			return myLevelObject;
		}

		/// <summary>Reads "levelNum", "star1Time", "star2Time", "star3Time" and "levelStrings": {key: text}; the level becomes the current one.</summary>
		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			myLevelNum = js.getInt("levelNum", myLevelNum);
			for (int i = 0; i < myStarsTimes.Length; i++)
			{
				myStarsTimes[i] = js.getFloat("star" + (i + 1) + "Time", myStarsTimes[i]);
			}
			var strings = js.getObject("levelStrings");
			if (strings != null)
			{
				foreach (var pair in strings.Node)
				{
					myLevelStrings[Str.create(pair.Key)] = strings.getStr(pair.Key);
				}
			}
			myLevelObject = this;
			base._unSerializeImpl(js, isInitializedFromAwake);
		}

		public int getLevelNum()
		{
			return myLevelNum;
		}

		/// <summary>The level's string of that key; Str.Empty where the level has none.</summary>
		public Str getLevelString(Str key)
		{
			Str value;
			return key != null && myLevelStrings.TryGetValue(key, out value) ? value : Str.Empty;
		}

		public float getLevel1StarsTime()
		{
			return myStarsTimes[0];
		}

		public float getLevel2StarsTime()
		{
			return myStarsTimes[1];
		}

		public virtual float getLevel3StarsTime()
		{
			return myStarsTimes[2];
		}
	}
}

namespace ni.game.logic
{
	using ni.animation.mesh;
	using Gameplay;

	public partial class EELevelObject : ni.game.based.LevelObject
	{
		/// <summary>A new entity of the role (not bound) whose art plays the sequence.</summary>
		public static Entity createEntityForAnimator(Str role, Str sequence)
		{
			var entity = GameContext.objectsManager.createEntity(role);
			entity.getComponent<EntityView>(EntityView.typeId).getAnimator().setSequence(sequence, SequenceSwitchType.Normal);
			return entity;
		}
	}
}
