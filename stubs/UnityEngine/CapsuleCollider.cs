// Part of the Unity engine stand-in: CapsuleCollider (upright), tested by the box around the capsule.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;

		internal override Vector3 LocalExtents => new Vector3(radius, Mathf.Max(radius, height * 0.5f), radius);
	}
}
