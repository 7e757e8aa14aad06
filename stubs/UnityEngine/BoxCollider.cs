// Part of the Unity engine stand-in: BoxCollider, a box of a size around its center.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override Vector3 LocalExtents => size * 0.5f;
	}
}
