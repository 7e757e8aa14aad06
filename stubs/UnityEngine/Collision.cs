// Part of the Unity engine stand-in: Collision, what OnCollisionEnter/Stay/Exit are told about the other body.
namespace UnityEngine
{
	public class Collision
	{
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
		public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider?.gameObject;
		public Transform transform => gameObject?.transform;
	}
}
