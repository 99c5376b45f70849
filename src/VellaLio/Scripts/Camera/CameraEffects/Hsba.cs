/*
 * Camera effect driving the VellaLio/Other/HSBA shader. It sends a range as two floats and a
 * four-part adjustment vector to the material. The vector is saved and restored through the same
 * colour helpers as Color fields elsewhere.
 */
using System;
using UnityEngine;
using ni.camera.effects;
using ni.serialization;


namespace CameraEffects {
	[ExecuteInEditMode]
	public class HsbaEffect : BaseCameraEffect {
		public HsbaEffect() {
		}
        public override void updateOnAwake(){
            shader = Shader.Find("VellaLio/Other/HSBA");
        }

        public override void updateShader(){
            material.SetFloat("_HSLRangeMin", HslRangeMin);
            material.SetFloat("_HSLRangeMax", HslRangeMax);
            // The whole Vector4 goes to the shader with SetVector rather than SetColor.
            material.SetVector("_HSLAAdjust", HslaAdjust);
        }

        [Range(0,1)]
        public float HslRangeMin;
        [Range(0,1)]
        public float HslRangeMax = 1f;
        /// <summary>
        /// Stored through the colour helpers, so x, y, z and w line up with r, g, b and a in the
        /// saved text.
        /// </summary>
        public Vector4 HslaAdjust = new Vector4(0.0f, 0.0f, 0.0f, 1f);

        public override void serialize(JsonSerializer js){
			base.serialize(js);
            js.add("_HSLRangeMin", HslRangeMin);
            js.add("_HSLRangeMax", HslRangeMax);
            js.add("_HSLAAdjust", SerializerHelper.stringFromColor(HslaAdjust));
        }

		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			base._unSerializeImpl(js, false);
            HslRangeMin = js.getFloat("_HSLRangeMin", 0.0f);
            HslRangeMax = js.getFloat("_HSLRangeMax", 0.0f);
            // The fallback text mirrors the vector's initial value, unlike the float keys, which
            // fall back to 0; data without _HSLRangeMax loads it as 0 rather than 1.
            HslaAdjust = SerializerHelper.colorFromString(js.getString("_HSLAAdjust", "0,0,0,1"));

			if (isInitializedFromAwake) {
				onCreated();
			}
		}
	}
}
