// Stand-in for the ni framework's mesh objects, input part: a collider that lets an icon take hover and left clicks, hover delegates, art bounds, entity and shadow of an animator.
using System.Collections.Generic;
using ni.animation.mesh;
using ni.entities;
using ni.timing;
using UnityEngine;

namespace ni.game.based
{
	public partial class MeshAnimatorObject
	{
		private readonly List<ActionCallback> myHoverEnterDelegates = new List<ActionCallback>();
		private readonly List<ActionCallback> myHoverLeaveDelegates = new List<ActionCallback>();
		private ActionCallback myLBClickListener;
		private bool myHasCollider;
		public bool CheckMeshAnimationSystem = true;

		public Transform _sys_transform => transform;

		public void addCollider()
		{
			myHasCollider = true;
		}

		/// <summary>Without its collider the object takes no hover and no clicks.</summary>
		public void clearHoverCollider()
		{
			myHasCollider = false;
		}

		public void addOnHoverEnterDelegate(ActionCallback callback)
		{
			myHoverEnterDelegates.Add(callback);
		}

		public void removeOnHoverEnterDelegate(ActionCallback callback)
		{
			myHoverEnterDelegates.Remove(callback);
		}

		public void clearOnHoverEnterDelegate()
		{
			myHoverEnterDelegates.Clear();
		}

		public void addOnHoverLeaveDelegate(ActionCallback callback)
		{
			myHoverLeaveDelegates.Add(callback);
		}

		public void clearOnHoverLeaveDelegate()
		{
			myHoverLeaveDelegates.Clear();
		}

		public void setLBClickListener(ActionCallback listener)
		{
			myLBClickListener = listener;
		}

		protected void runHoverDelegates(bool isEnter)
		{
			foreach (var callback in (isEnter ? myHoverEnterDelegates : myHoverLeaveDelegates).ToArray())
			{
				callback();
			}
		}

		public override void click()
		{
			if (myHasCollider && isActiveDeeply())
			{
				myLBClickListener?.Invoke();
			}
		}

		public override void hoverEnter()
		{
			if (myHasCollider)
			{
				runHoverDelegates(true);
			}
		}

		public override void hoverLeave()
		{
			if (myHasCollider)
			{
				runHoverDelegates(false);
			}
		}
	}
}

namespace ni.animation.mesh
{
	using ni.game.based;

	public partial class MeshAnimator
	{
		/// <summary>The bounds of the current frame around the animator: the size its object gives (1 x 1 for art of its own).</summary>
		public Bounds calculateFrameAABB()
		{
			var owner = getParent() as MeshAnimatorObject;
			return new Bounds(transform.position, owner != null ? owner.getAABBSize() : new Vector3(1f, 1f, 0f));
		}

		/// <summary>The art's shadow part (its child "shadow"), or null.</summary>
		public BaseObject getShadow()
		{
			return getChildByName<BaseObject>("shadow");
		}
	}
}

namespace ni.entities
{
	public partial class AnimationController
	{
		/// <summary>Whether the animator plays every frame of its sequences: the stand-in never skips one.</summary>
		public bool isUseAllFrames()
		{
			return true;
		}
	}
}
