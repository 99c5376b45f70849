// Stand-in for the ni framework's animator parts and sequences: named part animators attached to an object, per-sequence fps, an animation controller's end hook.
using System.Collections.Generic;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.utils.str;
using UnityEngine;

namespace ni.animation.mesh
{
	public enum PartTypeEnum
	{
		indicator
	}

	public partial class Sequence
	{
		public readonly Str name;
		public float fps = 10f;
		/// <summary>The sequence that plays when this one is left (none without art that says so).</summary>
		public Sequence outSequence;

		public Sequence(Str name)
		{
			this.name = name;
		}
	}

	public partial class SequencePart
	{
		public readonly Str mySequenceName;
		public readonly object mySequencePart;

		public SequencePart(Str name, object part)
		{
			mySequenceName = name;
			mySequencePart = part;
		}
	}

	public partial class MeshAnimator
	{
		/// <summary>The animation controller's hook: runs before the animator's own when the sequence ends.</summary>
		internal HookHandler myControllerEndHook;
		private readonly Dictionary<Str, Sequence> mySequences = new Dictionary<Str, Sequence>();

		private Sequence sequence(Str name)
		{
			Sequence result;
			if (!mySequences.TryGetValue(name, out result))
			{
				result = new Sequence(name);
				mySequences[name] = result;
			}
			return result;
		}

		public Sequence getCurrentSequence()
		{
			return sequence(getCurrentSequenceName());
		}

		/// <summary>Sets the named sequence's fps; the animator plays at it from now on.</summary>
		public void setSequenceFPS(Str sequenceName, int fps)
		{
			sequence(sequenceName ?? getCurrentSequenceName()).fps = fps;
			setCurrentSequenceFPS(fps);
		}

		public List<SequencePart> getParts()
		{
			return myParts;
		}
	}
}

namespace ni.game.based
{
	public partial class BaseObject
	{
		internal readonly List<SequencePart> myParts = new List<SequencePart>();

		/// <summary>Attaches an animator as a named part of this object, at a local position.</summary>
		public void addPart(Str partName, MeshAnimator part, Vector3 localPosition, PartTypeEnum type, bool isActive)
		{
			addChild(part, localPosition);
			part.setActive(isActive);
			myParts.Add(new SequencePart(partName, part));
		}

		public void removePart(MeshAnimator part)
		{
			myParts.RemoveAll(item => item.mySequencePart == part);
		}
	}
}

namespace ni.animation
{
	public static partial class AnimatorRegistry
	{
		public static BaseObject createFromResource(Str resourceName, bool isActive, bool addCollider = false, bool isUI = false)
		{
			return createFromResource<MeshAnimator>(resourceName, isActive, addCollider, null, isUI);
		}
	}
}
