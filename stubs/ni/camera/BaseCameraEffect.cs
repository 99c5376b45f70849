// Stand-in for the ni framework's camera effect: Awake finds the shader (updateOnAwake) and makes its material; each rendered frame pushes the parameters (updateShader). No image is rendered.
using ni.game.based;
using ni.serialization;
using UnityEngine;

namespace ni.camera.effects
{
	public partial class BaseCameraEffect : BaseObject
	{
		public Shader shader;
		public Material material;

		protected virtual void Awake()
		{
			updateOnAwake();
			material = new Material(shader);
		}

		/// <summary>Unity's OnRenderImage: the frame's parameters go to the material.</summary>
		public override void Update()
		{
			updateShader();
		}

		public virtual void updateOnAwake()
		{
		}

		public virtual void updateShader()
		{
		}

		protected override void onCreated()
		{
			base.onCreated();
			if (material != null)
			{
				updateShader();
			}
		}

		public override void serialize(JsonSerializer js)
		{
			base.serialize(js);
			js.add("enabled", enabled);
		}

		protected override void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			base._unSerializeImpl(js, false);
			enabled = js.getBool("enabled", true);
			if (isInitializedFromAwake)
			{
				onCreated();
			}
		}
	}
}
