/*
 * Camera effect driving the VellaLio/Blur/GaussianBlur shader. It passes radius, resolution, step
 * sizes and brightness by property name on each updateShader call. It saves and restores them
 * under the same JSON keys.
 */
using System;
using UnityEngine;
using ni.camera.effects;
using ni.serialization;


namespace CameraEffects {
	[ExecuteInEditMode]
	public class GaussianBlurEffect : BaseCameraEffect {
		public GaussianBlurEffect() {
		}

        public override void updateOnAwake(){
            shader = Shader.Find("VellaLio/Blur/GaussianBlur");
        }

        public override void updateShader(){
            material.SetFloat("_Radius", Radius);
            material.SetFloat("_Resolution", Resolution);
            material.SetFloat("_HorizontalStep", HorizontalStep);
            material.SetFloat("_VerticalStep", VerticalStep);
            material.SetFloat("_Brightness", Brightness);
        }


		/// <summary>
		/// Range only shapes the Inspector slider for Radius; code and loaded JSON can still assign
		/// values outside 0 to 30.
		/// </summary>
		[Range(0,30)]
        public float Radius = 15f;
        /// <summary>
        /// Resolution has no Range attribute, so the Inspector accepts any value.
        /// </summary>
        public float Resolution = 800f;
        [Range(0,100)]
        public float HorizontalStep = 0.5f;
        [Range(0,100)]
        public float VerticalStep = 0.5f;
        [Range(0,2)]
        public float Brightness = 1f;

        public override void serialize(JsonSerializer js){
			base.serialize(js);
            js.add("_Radius", Radius);
            js.add("_Resolution", Resolution);
            js.add("_HorizontalStep", HorizontalStep);
            js.add("_VerticalStep", VerticalStep);
            js.add("_Brightness", Brightness);
        }

		/// <summary>
		/// Absent keys load as 0, not the initial values: data lacking _Resolution turns 800 into 0
		/// and data lacking _Brightness turns 1 into 0. onCreated runs only after all fields are
		/// restored.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			base._unSerializeImpl(js, false);
            Radius = js.getFloat("_Radius", 0.0f);
            Resolution = js.getFloat("_Resolution", 0.0f);
            HorizontalStep = js.getFloat("_HorizontalStep", 0.0f);
            VerticalStep = js.getFloat("_VerticalStep", 0.0f);
            Brightness = js.getFloat("_Brightness", 0.0f);

			if (isInitializedFromAwake) {
				onCreated();
			}
		}
	}
}
