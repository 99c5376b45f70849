/*
 * Camera effect driving the VellaLio/Other/ComplexTint shader with a stencil id and a tint colour.
 * updateShader pushes both to the material, and serialize/_unSerializeImpl save and restore them
 * under the same property-name keys.
 */
using UnityEngine;
using ni.camera.effects;
using ni.serialization;


namespace CameraEffects {
	[ExecuteInEditMode]
	public class ComplexTintEffect : BaseCameraEffect {
		public ComplexTintEffect() {
		}
        public override void updateOnAwake(){
            shader = Shader.Find("VellaLio/Other/ComplexTint");
        }

        public override void updateShader(){
            // StencilId is a float field sent with SetFloat and saved as a float.
            material.SetFloat("_StencilID", StencilId);
            material.SetColor("_Color", TintColor);
        }

        public float StencilId;
        public Color TintColor;

        public override void serialize(JsonSerializer js){
			base.serialize(js);
            js.add("_StencilID", StencilId);
            js.add("_Color", SerializerHelper.stringFromColor(TintColor));
        }

		/// <summary>
		/// A missing _StencilID loads as 0; onCreated runs only after both fields are restored.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			base._unSerializeImpl(js, false);
            StencilId = js.getFloat("_StencilID", 0.0f);
            TintColor = SerializerHelper.colorFromString(js.getString("_Color", ""));

			if (isInitializedFromAwake) {
				onCreated();
			}
		}
	}
}
