// Part of the Unity engine stand-in: Rigidbody. No dynamics beyond moving by its velocity each fixed step (see Physics);
// it sleeps when told and wakes when touched or given a velocity or a force.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		Vector3 m_Velocity;
		[System.NonSerialized] internal bool sleeping;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;

		public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; if (value != Vector3.zero) sleeping = false; } }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		public void MovePosition(Vector3 position) => transform.position = position;
		public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;

		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * dt / mass; break;
				case ForceMode.Acceleration: velocity += force * dt; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}

		public void Sleep() { sleeping = true; m_Velocity = Vector3.zero; }
		public bool IsSleeping() => sleeping;
		public void WakeUp() => sleeping = false;

		/// The colliders that this body's colliders would touch when moved along the direction for the distance.
		public RaycastHit[] SweepTestAll(Vector3 direction, float maxDistance, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Collider[] own = GetComponentsInChildren<Collider>().Where(c => c.attachedRigidbody == this).ToArray();
			var hits = new List<RaycastHit>();
			foreach (Collider other in Physics.AllColliders())
			{
				if (other.attachedRigidbody == this || (other.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)) continue;
				foreach (Collider c in own)
				{
					Bounds b = c.bounds;
					Vector3 d = direction.normalized;
					if (b.Intersects(other.bounds)) continue; // as in Unity, a sweep does not report what it overlaps at its start
					Bounds swept = b;
					swept.Encapsulate(new Bounds(b.center + d * maxDistance, b.size));
					if (!swept.Intersects(other.bounds)) continue;
					hits.Add(new RaycastHit { point = other.ClosestPointOnBounds(b.center), collider = other, distance = Vector3.Distance(b.center, other.ClosestPointOnBounds(b.center)) });
					break;
				}
			}
			return hits.ToArray();
		}
	}
}
