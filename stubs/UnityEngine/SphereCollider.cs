// Part of the Unity engine stand-in: SphereCollider, tested by the box around the sphere.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override Vector3 LocalExtents => Vector3.one * radius;
	}
}
