/*
 * Camera effect driving the VellaLio/Other/TintShader shader with one colour and an intensity.
 * updateShader pushes them as _Tint and _Intensity, and the same keys are used to save and restore
 * them.
 */
using UnityEngine;
using ni.camera.effects;
using ni.serialization;


namespace CameraEffects {
	[ExecuteInEditMode]
	public class TintEffect : BaseCameraEffect {
		public TintEffect() {
		}
		
        public float Intensity = 0.1f;
        public Color TintColor;
		
        public override void updateOnAwake(){
            shader = Shader.Find("VellaLio/Other/TintShader");
		}
		
        public override void updateShader(){
            material.SetColor("_Tint", TintColor);
            material.SetFloat("_Intensity", Intensity);
        }
	
        public override void serialize(JsonSerializer js){
			base.serialize(js);
            js.add("_Tint", SerializerHelper.stringFromColor(TintColor));
            js.add("_Intensity", Intensity);
        }

		/// <summary>
		/// A missing _Intensity loads as 0 rather than 0.1; onCreated runs only after both fields
		/// are restored.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			base._unSerializeImpl(js, false);
            TintColor = SerializerHelper.colorFromString(js.getString("_Tint", ""));
            Intensity = js.getFloat("_Intensity", 0.0f);

			if (isInitializedFromAwake) {
				onCreated();
			}
		}
	}
}
