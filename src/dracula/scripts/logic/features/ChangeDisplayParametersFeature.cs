using ni.entities;
using ni.game.logic.features;
using ni.serialization;
using UnityEngine;

namespace dracula.logic.features
{
	/// <summary>Feature "changeDisplayParameters": while bound, the entity's art shows the feature's colour (HSBA).</summary>
	public class ChangeDisplayParametersFeature : FeatureBase
	{
		private Vector4 myHSBA = ni.animation.RendererHolder.DefaultHSBA;

		/// <summary>Reads "hsba": {"h", "s", "b", "a"}.</summary>
		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			var hsba = json.getObject("hsba");
			// Without "hsba", the renderer's default HSBA is kept.
			if (hsba != null)
			{
				// A missing "a" gives 1, so only hue, saturation and brightness need to be
				// written.
				myHSBA = new Vector4(hsba.getFloat("h"), hsba.getFloat("s"), hsba.getFloat("b"), hsba.getFloat("a", 1f));
			}
		}

		public override void bind(Entity entity)
		{
			base.bind(entity);
			var renderer = entity.getComponent<EntityView>(EntityView.typeId).getAnimator().rendererHolder;
			renderer.setHSBA(myHSBA);
			// The shader must be updated after setHSBA, or the new colour is not applied.
			renderer.updateShader();
		}
	}
}

