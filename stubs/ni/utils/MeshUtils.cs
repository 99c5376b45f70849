// Stand-in for the ni framework's mesh and material helpers: a plane mesh is the object's size; the HSBA shader is found by name.
using ni.game.based;
using UnityEngine;

namespace ni.utils.mesh
{
	public static partial class MeshUtils
	{
		public static void createPlaneMesh(BaseObject obj, float width, float height)
		{
			obj.transform.localScale = new Vector3(width, height, 1f);
		}
	}
}

namespace ni.utils.material
{
	public static partial class MaterialUtils
	{
		public static readonly Shader shaderHSBA = Shader.Find("HSBA");
	}
}
