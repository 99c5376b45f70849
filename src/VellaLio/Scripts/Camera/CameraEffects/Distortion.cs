/*
 * Camera effect driving the VellaLio/Distortion/SinCosDistortion shader. It passes four
 * coefficients and a time scale to the material by property name. It saves and restores them as
 * JSON under those same names.
 */
using UnityEngine;
using ni.camera.effects;
using ni.serialization;


namespace CameraEffects {
	[ExecuteInEditMode]
	public class SinCosDistortionEffect : BaseCameraEffect {
		public SinCosDistortionEffect() {
		}
        public override void updateOnAwake(){
            shader = Shader.Find("VellaLio/Distortion/SinCosDistortion");
        }

        public override void updateShader(){
            material.SetFloat("_AX", AX);
            material.SetFloat("_AY", AY);
            material.SetFloat("_BX", BX);
            material.SetFloat("_BY", BY);
            material.SetFloat("_TimeScale", TimeScale);
        }

        /// <summary>
        /// New components start with AX and AY at 25, BX and BY at 0.01, and TimeScale at 1.
        /// </summary>
        public float AX = 25f;
        public float AY = 25f;
        public float BX = 0.01f;
        public float BY = 0.01f;
        public float TimeScale = 1f;

        public override void serialize(JsonSerializer js){
			base.serialize(js);
            js.add("_AX", AX);
            js.add("_AY", AY);
            js.add("_BX", BX);
            js.add("_BY", BY);
            js.add("_TimeScale", TimeScale);
        }

		/// <summary>
		/// Absent keys load as 0 rather than the initial values. For example, data without
		/// _TimeScale turns 1 into 0, which sends 0 to the shader. onCreated runs only after every
		/// field is restored.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			base._unSerializeImpl(js, false);
            AX = js.getFloat("_AX", 0.0f);
            AY = js.getFloat("_AY", 0.0f);
            BX = js.getFloat("_BX", 0.0f);
            BY = js.getFloat("_BY", 0.0f);
            TimeScale = js.getFloat("_TimeScale", 0.0f);

			if (isInitializedFromAwake) {
				onCreated();
			}
		}
	}
}
