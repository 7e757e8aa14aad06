// Part of the Unity engine stand-in: Physics, plain. Rays, lines and spheres test colliders' bounds (a ray's hit has the normal
// of the face it enters); each fixed step moves non-kinematic rigidbodies by their velocity (one that has run into a solid
// collider stops there), then reports OnTriggerEnter/Stay/Exit and OnCollisionEnter/Stay/Exit for pairs of colliders (one of
// them on a rigidbody) whose bounds start, stay or stop overlapping.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

		internal static void Reset() { ignored.Clear(); ignoredLayers.Clear(); touching.Clear(); }

		internal static IEnumerable<Collider> AllColliders() =>
			Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

		static bool InMask(Collider c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;
		static bool Queried(Collider c, QueryTriggerInteraction q) => !c.isTrigger || q != QueryTriggerInteraction.Ignore;

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
			else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
		}

		/// The project's layer collision matrix: pairs of layers whose colliders are never reported to each other.
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { ignoredLayers.Add((layer1, layer2)); ignoredLayers.Add((layer2, layer1)); }
			else { ignoredLayers.Remove((layer1, layer2)); ignoredLayers.Remove((layer2, layer1)); }
		}

		// --- Queries ---
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
			=> Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, q);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
			=> Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
			=> Raycast(ray, out _, maxDistance, layerMask, q);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask, q);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in AllColliders())
			{
				if (!InMask(c, layerMask) || !Queried(c, q)) continue;
				Bounds b = c.bounds;
				float distance;
				if (b.Contains(ray.origin)) continue; // as in Unity, a ray that starts inside a collider does not hit it
				if (!b.IntersectRay(ray, out distance)) continue;
				if (distance > maxDistance) continue;
				Vector3 point = ray.GetPoint(distance), normal = Vector3.zero;
				int face = 0; // the box's face it enters, the one the point lies on
				for (int i = 1; i < 3; i++) if (Mathf.Abs(Mathf.Abs(point[i] - b.center[i]) - b.extents[i]) < Mathf.Abs(Mathf.Abs(point[face] - b.center[face]) - b.extents[face])) face = i;
				normal[face] = Mathf.Sign(point[face] - b.center[face]);
				hits.Add(new RaycastHit { point = point, distance = distance, collider = c, normal = normal });
			}
			// This stub sorts the hits nearest first; Unity's RaycastAll returns them in no set
			// order.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask, q);
			int n = Mathf.Min(hits.Length, results.Length);
			System.Array.Copy(hits, results, n);
			return n;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
			=> Linecast(start, end, out _, layerMask, q);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			Vector3 d = end - start;
			return Raycast(new Ray(start, d), out hitInfo, d.magnitude, layerMask, q);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default(RaycastHit);
			float best = float.MaxValue;
			foreach (Collider c in AllColliders())
			{
				if (!InMask(c, layerMask) || !Queried(c, q)) continue;
				Bounds b = c.bounds;
				b.Expand(radius * 2f);
				float distance;
				if (b.Contains(ray.origin)) continue; // as in Unity, a ray that starts inside a collider does not hit it
				if (!b.IntersectRay(ray, out distance)) continue;
				if (distance > maxDistance || distance >= best) continue;
				best = distance;
				// The hit's point lies on the ray and its normal is the reverse of the ray's
				// direction in this stub; in Unity, the point is the contact on the collider's
				// surface and the normal is that surface's normal.
				hitInfo = new RaycastHit { point = ray.GetPoint(distance), distance = distance, collider = c, normal = -ray.direction };
			}
			return best < float.MaxValue;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
			=> AllColliders().Where(c => InMask(c, layerMask) && Queried(c, q) && c.bounds.SqrDistance(position) <= radius * radius).ToArray();

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			Collider[] found = OverlapSphere(position, radius, layerMask, q);
			int n = Mathf.Min(found.Length, results.Length);
			System.Array.Copy(found, results, n);
			return n;
		}

		// --- The fixed step ---
		internal static void Simulate(float dt)
		{
			Collider[] colliders = AllColliders().ToArray();
			// Only velocity moves a body here: useGravity, mass and angularVelocity have no
			// effect. In Unity, a body with useGravity set falls under gravity each step and turns
			// by its angular velocity.
			foreach (Rigidbody rb in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToArray())
				if (!rb.isKinematic && !rb.sleeping && rb.velocity != Vector3.zero)
				{
					bool stopped = colliders.Any(a => a.attachedRigidbody == rb && Solid(a) && colliders.Any(b => b.attachedRigidbody != rb && Solid(b) && Touch(a, b)));
					if (stopped) rb.velocity = Vector3.zero;
					else rb.transform.position += rb.velocity * dt;
				}

			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					// A pair counts whenever its colliders are on different bodies or on one body
					// and none, whether kinematic or not; Unity sends no collision messages
					// between a kinematic body and a static collider or another kinematic body.
					if (ra != rb && Touch(a, b)) now.Add((a, b));
				}

			foreach (var pair in now)
			{
				bool stay = touching.Contains(pair);
				if (!stay && !pair.Item1.isTrigger && !pair.Item2.isTrigger)
				{
					pair.Item1.attachedRigidbody?.WakeUp();
					pair.Item2.attachedRigidbody?.WakeUp();
				}
				Report(pair.Item1, pair.Item2, stay ? "Stay" : "Enter");
			}
			foreach (var pair in touching)
				if (!now.Contains(pair) && pair.Item1 && pair.Item2) Report(pair.Item1, pair.Item2, "Exit");
			touching = now;
		}

		static bool Solid(Collider c) => !c.isTrigger;
		static bool Touch(Collider a, Collider b) => !ignored.Contains((a, b)) && !ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer)) && a.bounds.Intersects(b.bounds);

		static void Report(Collider a, Collider b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			Send(a, b, trigger, phase);
			if (a && b) Send(b, a, trigger, phase);
		}

		static void Send(Collider self, Collider other, bool trigger, string phase)
		{
			if (self.gameObject == null || self.gameObject.destroyed) return;
			object arg = trigger ? (object)other : new Collision { collider = other, relativeVelocity = (other.attachedRigidbody?.velocity ?? Vector3.zero) - (self.attachedRigidbody?.velocity ?? Vector3.zero) };
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			Messages.Send(self.gameObject, message, arg);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) Messages.Send(body.gameObject, message, arg);
		}
	}
}
