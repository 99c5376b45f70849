// Stand-in for the ni framework's mesh animation: no renderer; an animator keeps its art name, sequence, frame, fps and parts, and a sequence "ends" after its frames have played.
using System.Collections.Generic;
using ni.animation.mesh;
using ni.game.based;
using ni.utils.str;
using UnityEngine;

namespace ni.animation
{
	public interface IAlphable
	{
		void setAlpha(float alpha);
		float getAlpha();
	}

	/// <summary>Holds an object's material parameters: HSBA colour shift and alpha.</summary>
	public partial class RendererHolder : IAlphable
	{
		public static readonly Vector4 DefaultHSBA = new Vector4(0f, 0f, 0f, 1f);

		private Vector4 myHSBA = DefaultHSBA;
		private float myAlpha = 1f;
		public Material material;

		public void setHSBA(Vector4 hsba)
		{
			myHSBA = hsba;
		}

		public Vector4 getHSBA()
		{
			return myHSBA;
		}

		public void setAlpha(float alpha)
		{
			myAlpha = alpha;
		}

		public float getAlpha()
		{
			return myAlpha;
		}

		public void allocMaterial(string materialName, Shader shader)
		{
			material = new Material(shader) { name = materialName };
		}

		/// <summary>Pushes the parameters to the material, as the renderer would.</summary>
		public void updateShader()
		{
			if (material != null)
			{
				material.SetVector("_HSBA", myHSBA);
				material.SetFloat("_Alpha", myAlpha);
			}
		}
	}

	public static partial class AnimatorRegistry
	{
		/// <summary>Creates an animator showing the named art (a blank placeholder: no art files are shipped).</summary>
		public static T createFromResource<T>(Str resourceName, bool isActive = true, bool addCollider = false, BaseObject parent = null, bool isUI = false) where T : MeshAnimator
		{
			var animator = BaseObject.createObject<T>(parent, true);
			animator.name = resourceName.String;
			animator.setResName(resourceName);
			if (!isActive)
			{
				animator.setActive(false);
			}
			return animator;
		}
	}
}

namespace ni.animation.mesh
{
	public enum SequenceSwitchType
	{
		Normal,
		Force
	}

	public partial class MeshAnimator : BaseObject, IAlphable
	{
		/// <summary>Frames a sequence plays before it ends (no art tells the real count).</summary>
		public const int SEQUENCE_FRAMES = 10;

		private Str myResName;
		private Str mySequenceName = Str.Empty;
		private float myFps = 10f;
		private float myFrame;
		private ni.events.HookHandler myEndHook;

		public void setResName(Str resName)
		{
			myResName = resName;
		}

		public Str getName()
		{
			return myResName;
		}

		public void setSequence(Str sequenceName, SequenceSwitchType switchType = SequenceSwitchType.Normal)
		{
			if (switchType == SequenceSwitchType.Normal && sequenceName == mySequenceName)
			{
				return;
			}
			mySequenceName = sequenceName ?? Str.Empty;
			myFrame = 0;
		}

		public Str getCurrentSequenceName()
		{
			return mySequenceName;
		}

		public void setFrame(int frame)
		{
			myFrame = frame;
		}

		public int getFrame()
		{
			return (int)myFrame;
		}

		public void setCurrentSequenceFPS(float fps)
		{
			myFps = fps;
		}

		/// <summary>The hook runs each time the current sequence reaches its end; null removes it.</summary>
		public void setEndAnimationHook(ni.events.HookHandler hook)
		{
			myEndHook = hook;
		}

		public override void Update()
		{
			base.Update();
			myFrame += myFps * PlayerLoop.FRAME_TIME;
			if (myFrame >= SEQUENCE_FRAMES)
			{
				myFrame -= SEQUENCE_FRAMES;
				myControllerEndHook?.Invoke();
				myEndHook?.Invoke();
			}
		}

		public void setAlpha(float alpha)
		{
			rendererHolder.setAlpha(alpha);
		}

		public float getAlpha()
		{
			return rendererHolder.getAlpha();
		}
	}
}

namespace ni.game.based
{
	/// <summary>A UI object that shows one animator (its mesh).</summary>
	public partial class MeshAnimatorObject : BaseObject
	{
		public MeshAnimator myMeshAnimator;

		protected override void onCreated()
		{
			base.onCreated();
			ensureAnimator();
		}

		private void ensureAnimator()
		{
			if (myMeshAnimator == null)
			{
				myMeshAnimator = createObject<MeshAnimator>(this, true);
				myMeshAnimator.name = "mesh";
			}
		}

		public void setMesh(Str resName)
		{
			ensureAnimator();
			myMeshAnimator.setResName(resName);
		}

		public Str getResName()
		{
			return myMeshAnimator == null ? null : myMeshAnimator.getName();
		}

		public void setFrame(int frame)
		{
			myMeshAnimator?.setFrame(frame);
		}

		public int getFrame()
		{
			return myMeshAnimator == null ? 0 : myMeshAnimator.getFrame();
		}
	}
}
