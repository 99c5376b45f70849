// Stand-in for the ni framework's transform data, position part: where an object is placed; its lerp heads there.
using UnityEngine;

namespace ni.game.based
{
	public partial class TransformData
	{
		public float localX;
		public float localY;

		public void setLocalPosition(Vector3 position)
		{
			localX = localTargetX = position.x;
			localY = localTargetY = position.y;
			localZ = position.z;
		}
	}
}
