/*
 * Camera effect driving the VellaLio/Other/GhostShader shader. updateShader sends iteration count,
 * radius, time scale and two brightness values to the material. Serialization saves and restores
 * them under the same property names.
 */
using UnityEngine;
using ni.camera.effects;
using ni.serialization;


namespace CameraEffects {
	[ExecuteInEditMode]
	public class GhostShaderEffect : BaseCameraEffect {
		public GhostShaderEffect() {
		}
        public override void updateOnAwake(){
            shader = Shader.Find("VellaLio/Other/GhostShader");
        }

        public override void updateShader(){
            // Iterations is a float field and is sent with SetFloat, matching how it is saved and
            // loaded.
            material.SetFloat("_Iterations", Iterations);
            material.SetFloat("_Radius", Radius);
            material.SetFloat("_TimeScale", TimeScale);
            material.SetFloat("_ShadowBrightness", ShadowBrightness);
            material.SetFloat("_Brightness", Brightness);
        }

        public float Iterations = 10f;
        public float Radius = 0.01f;
        public float TimeScale = 0.1f;
        public float ShadowBrightness = 500f;
        public float Brightness = 0.5f;

        public override void serialize(JsonSerializer js){
			base.serialize(js);
            js.add("_Iterations", Iterations);
            js.add("_Radius", Radius);
            js.add("_TimeScale", TimeScale);
            js.add("_ShadowBrightness", ShadowBrightness);
            js.add("_Brightness", Brightness);
        }

		/// <summary>
		/// Each absent key loads as 0 rather than its initial value. For example, data without
		/// _ShadowBrightness turns 500 into 0, and data without _Iterations turns 10 into 0.
		/// onCreated runs only after every field is restored.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			base._unSerializeImpl(js, false);
            Iterations = js.getFloat("_Iterations", 0.0f);
            Radius = js.getFloat("_Radius", 0.0f);
            TimeScale = js.getFloat("_TimeScale", 0.0f);
            ShadowBrightness = js.getFloat("_ShadowBrightness", 0.0f);
            Brightness = js.getFloat("_Brightness", 0.0f);

			if (isInitializedFromAwake) {
				onCreated();
			}
		}
	}
}
