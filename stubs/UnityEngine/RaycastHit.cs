// Part of the Unity engine stand-in: RaycastHit, what a ray or a sweep met.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform => collider == null ? null : (collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform);
		public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
	}
}
