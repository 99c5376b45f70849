/*
 * Camera effect driving the VellaLio/Clouds/Clouds shader. On awake it looks the shader up by
 * name. Each updateShader call copies the public tuning fields into the material's properties.
 * Saving and loading use JSON keys that reuse those same property names.
 */
using UnityEngine;
using ni.camera.effects;
using ni.serialization;


namespace CameraEffects {
	/// <summary>
	/// ExecuteInEditMode makes Unity run this component's callbacks in the editor as well as in
	/// play mode.
	/// </summary>
	[ExecuteInEditMode]
	public class CloudsEffect : BaseCameraEffect {
		public CloudsEffect() {
		}
        public override void updateOnAwake(){
            // Shader.Find returns null when no shader with this exact name is available, so this
            // string must match the shader's declared name.
            shader = Shader.Find("VellaLio/Clouds/Clouds");
        }

        /// <summary>
        /// Values are pushed by property name, so a field can be renamed freely, but each key
        /// string, such as _Transparancy, must match the shader property and the saved JSON key as
        /// written.
        /// </summary>
        public override void updateShader(){
            material.SetFloat("_Amount", Amount);
            material.SetFloat("_Cloudiness", Cloudiness);
            material.SetFloat("_Direction", Direction);
            material.SetFloat("_Transparancy", Transparancy);
            material.SetFloat("_Switch0", Switch0);
            material.SetFloat("_Switch1", Switch1);
            material.SetFloat("_Switch2", Switch2);
            material.SetFloat("_SwitchColor", SwitchColor);
            material.SetColor("_Color", CloudColor);
            material.SetFloat("_Speed", Speed);
        }


        /// <summary>
        /// These initial values apply to newly added components; loading from JSON replaces all of
        /// them.
        /// </summary>
        public float Amount = 0.9f;
        public float Cloudiness = 1f;
        public float Direction;
        public float Transparancy = 0.25f;
        public float Switch0;
        public float Switch1;
        public float Switch2;
        public float SwitchColor;
        public Color CloudColor;
        public float Speed = 0.001f;

        public override void serialize(JsonSerializer js){
			base.serialize(js);
            js.add("_Amount", Amount);
            js.add("_Cloudiness", Cloudiness);
            js.add("_Direction", Direction);
            js.add("_Transparancy", Transparancy);
            js.add("_Switch0", Switch0);
            js.add("_Switch1", Switch1);
            js.add("_Switch2", Switch2);
            js.add("_SwitchColor", SwitchColor);
            // The colour is stored as text through SerializerHelper, and colorFromString reads it
            // back on load.
            js.add("_Color", SerializerHelper.stringFromColor(CloudColor));
            js.add("_Speed", Speed);
        }

		/// <summary>
		/// Every float falls back to 0 when its key is absent, not to the initial values above. For
		/// example, data without _Amount sets Amount to 0 rather than 0.9, and Speed drops from
		/// 0.001 to 0. The base receives false, and onCreated is called here only after every field
		/// is restored.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			base._unSerializeImpl(js, false);
            Amount = js.getFloat("_Amount", 0.0f);
            Cloudiness = js.getFloat("_Cloudiness", 0.0f);
            Direction = js.getFloat("_Direction", 0.0f);
            Transparancy = js.getFloat("_Transparancy", 0.0f);
            Switch0 = js.getFloat("_Switch0", 0.0f);
            Switch1 = js.getFloat("_Switch1", 0.0f);
            Switch2 = js.getFloat("_Switch2", 0.0f);
            SwitchColor = js.getFloat("_SwitchColor", 0.0f);
            CloudColor = SerializerHelper.colorFromString(js.getString("_Color", ""));
            Speed = js.getFloat("_Speed", 0.0f);

			if (isInitializedFromAwake) {
				onCreated();
			}
		}
	}
}
