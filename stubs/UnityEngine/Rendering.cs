// Stand-in for Unity's shaders, materials and particle systems: no renderer; names and parameters are kept so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Shader : Object
	{
		private static readonly Dictionary<string, Shader> myShaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader shader;
			// An unknown name gets a new cached shader here, unlike Unity, whose Shader.Find gives
			// null for a shader it cannot find.
			if (!myShaders.TryGetValue(name, out shader))
			{
				shader = new Shader { name = name };
				myShaders[name] = shader;
			}
			return shader;
		}
	}

	public partial class Material : Object
	{
		private readonly Dictionary<string, object> myProperties = new Dictionary<string, object>();

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader == null ? null : shader.name;
		}

		public void SetFloat(string property, float value) { myProperties[property] = value; }
		public void SetColor(string property, Color value) { myProperties[property] = value; }
		public void SetVector(string property, Vector4 value) { myProperties[property] = value; }

		public float GetFloat(string property) { return myProperties.TryGetValue(property, out var v) && v is float f ? f : 0f; }
		public Color GetColor(string property) { return myProperties.TryGetValue(property, out var v) && v is Color c ? c : v is Vector4 w ? w : default(Color); }

		/// <summary>What the material holds, in the order it was first set.</summary>
		public IEnumerable<KeyValuePair<string, object>> properties => myProperties;
	}

	public partial class ParticleSystem : Component
	{
		public struct MainModule
		{
			internal ParticleSystem mySystem;

			public bool loop
			{
				get { return mySystem.myLoop; }
				set { mySystem.myLoop = value; }
			}
		}

		private bool myLoop;

		public bool isPlaying { get; private set; }

		public MainModule main => new MainModule { mySystem = this };

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
