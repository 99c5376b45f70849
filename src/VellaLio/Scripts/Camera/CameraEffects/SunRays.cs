/*
 * Camera effect driving the VellaLio/Sun/SunRays shader. It sends a horizontal offset, two ray
 * colours and two speeds to the material by property name. It saves and restores them under those
 * names, with colours stored as text.
 */
using UnityEngine;
using ni.camera.effects;
using ni.serialization;

namespace CameraEffects {
	[ExecuteInEditMode]
	public class SunRaysEffect : BaseCameraEffect {
		public SunRaysEffect() {
		}

        public override void updateOnAwake(){
            shader = Shader.Find("VellaLio/Sun/SunRays");
		}
		
        public override void updateShader(){
            // XOffset is sent and saved under the key _X, so the key, not the field name, is what
            // the shader and saved data depend on.
            material.SetFloat("_X", XOffset);
            material.SetColor("_RayColor1", RayColor1);
            material.SetColor("_RayColor2", RayColor2);
            material.SetFloat("_Speed1", Speed1);
            material.SetFloat("_Speed2", Speed2);
        }

        public float XOffset;
        public Color RayColor1;
        public Color RayColor2;
        /// <summary>
        /// The two speeds start at 1.5 and 1.1 on a new component.
        /// </summary>
        public float Speed1 = 1.5f;
        public float Speed2 = 1.1f;

        public override void serialize(JsonSerializer js){
			base.serialize(js);
            js.add("_X", XOffset);
            js.add("_RayColor1", SerializerHelper.stringFromColor(RayColor1));
            js.add("_RayColor2", SerializerHelper.stringFromColor(RayColor2));
            js.add("_Speed1", Speed1);
            js.add("_Speed2", Speed2);
        }

		/// <summary>
		/// Absent float keys load as 0, so data without _Speed1 turns 1.5 into 0. Each ray colour
		/// comes from colorFromString on its saved text. onCreated runs only after all fields are
		/// restored.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			base._unSerializeImpl(js, false);
            XOffset = js.getFloat("_X", 0.0f);
            RayColor1 = SerializerHelper.colorFromString(js.getString("_RayColor1", ""));
            RayColor2 = SerializerHelper.colorFromString(js.getString("_RayColor2", ""));
            Speed1 = js.getFloat("_Speed1", 0.0f);
            Speed2 = js.getFloat("_Speed2", 0.0f);

			if (isInitializedFromAwake) {
				onCreated();
			}
		}
	}
}
