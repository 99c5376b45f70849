/*
 * Camera effect that binds the VellaLio/Other/SepiaShader shader on awake and has no parameters of
 * its own. updateShader sets nothing, and saving and loading go only through the base class.
 */
using UnityEngine;
using ni.camera.effects;
using ni.serialization;


namespace CameraEffects {
	[ExecuteInEditMode]
	public class SepiaEffect : BaseCameraEffect {
		public SepiaEffect() {
		}
        public override void updateOnAwake(){
            shader = Shader.Find("VellaLio/Other/SepiaShader");
		}
		
        public override void updateShader(){
		}
		
        public override void serialize(JsonSerializer js){
			base.serialize(js);
        }

		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			base._unSerializeImpl(js, false);

			if (isInitializedFromAwake) {
				onCreated();
			}
		}
	}
}
