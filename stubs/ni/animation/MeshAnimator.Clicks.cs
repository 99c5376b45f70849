// Stand-in for the ni framework's art, clicks part: every object may have a renderer holder; an animator's bounds follow its object's scale; a collider makes the art take clicks, which reach its entity.
using Gameplay;
using ni.animation;
using ni.entities;
using ni.game.logic.features;
using UnityEngine;

namespace ni.game.based
{
	public partial class BaseObject
	{
		public RendererHolder rendererHolder;

		public void initializeRendererHolder()
		{
			if (rendererHolder == null)
			{
				rendererHolder = new RendererHolder();
			}
		}
	}
}

namespace ni.animation.mesh
{
	public partial class MeshAnimator
	{
		private bool myHasCollider;

		public MeshAnimator()
		{
			rendererHolder = new RendererHolder();
		}

		/// <summary>Updates come from the player loop for every live animator.</summary>
		public void registerForUpdates()
		{
		}

		/// <summary>Right edge of the art (1 unit wide at scale 1) relative to its position.</summary>
		public float getBoundsMaxX(BaseObjectComponent place)
		{
			return 0.5f * System.Math.Abs(place.getScaleX());
		}

		public float getBoundsMinX(BaseObjectComponent place)
		{
			return -getBoundsMaxX(place);
		}

		public void addCollider()
		{
			myHasCollider = true;
		}

		public void removeCollider()
		{
			myHasCollider = false;
		}

		/// <summary>A click on an entity's art (while it takes clicks): the entity's click event, then its click features run.</summary>
		public override void click()
		{
			var descriptor = getEntity().getComponent<DescriptorComponent>(DescriptorComponent.typeId).descriptor;
			if (!myHasCollider || descriptor == null)
			{
				return;
			}
			GameContext.eventsManager.fireEvent(new EntityClickEvent(getEntity()));
			foreach (var feature in descriptor.getFeatures())
			{
				if (feature.isOnClick())
				{
					feature.doActions(getEntity());
				}
			}
		}
	}
}

namespace ni.entities
{
	public partial class BaseObjectComponent
	{
		public float positionX
		{
			get { return getPosition().x; }
			set { var p = getPosition(); setPosition(new Vector3(value, p.y, p.z)); }
		}

		public void setScaleX(float scaleX)
		{
			setScale(scaleX, getScaleY());
		}

		/// <summary>Position and scale are applied at once: nothing left to update.</summary>
		public void updateTransformMatrix()
		{
		}
	}
}
