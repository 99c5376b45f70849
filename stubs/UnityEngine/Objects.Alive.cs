// Stand-in for Unity's object model, lifetime part: an object tests true while it exists (not null, not destroyed).
namespace UnityEngine
{
	public partial class Object
	{
		public static implicit operator bool(Object obj)
		{
			if (obj is Component component)
			{
				return component.gameObject != null && !component.gameObject.isDestroyed;
			}
			return obj is GameObject go ? !go.isDestroyed : obj != null;
		}
	}
}
