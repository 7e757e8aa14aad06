// Part of the Unity engine stand-in: NavMeshAgent. No navmesh: the agent keeps to the level it walks on (its destination is the
// point on that level under or over the one asked) and moves in a straight line toward it at its speed each fixed step (its
// transform, baseOffset above it, or only nextPosition when updatePosition is off), stopping once within stoppingDistance (as
// in Unity, a step inside it). A path is there as soon as its destination is set (never pending).
namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		/// <summary>
		/// The agent here moves at full speed from its first step and faces its way at once;
		/// acceleration, angularSpeed and autoBraking change nothing in this stub, unlike Unity.
		/// </summary>
		public float angularSpeed = 120f;
		public float acceleration = 8f;
		public float stoppingDistance;
		public float radius = 0.5f;
		public float height = 2f;
		public bool autoBraking = true;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public int areaMask = NavMesh.AllAreas;
		public bool isStopped;
		public float baseOffset;

		[System.NonSerialized] bool hasPath;
		[System.NonSerialized] Vector3 m_Destination;
		[System.NonSerialized] Vector3 m_NextPosition;
		[System.NonSerialized] bool placed;
		[System.NonSerialized] float m_Offset;

		public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
		public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
		public bool pathPending => false;
		public Vector3 destination { get => hasPath ? m_Destination : (placed ? m_NextPosition : transform.position); set => SetDestination(value); }
		public Vector3 nextPosition { get => placed ? m_NextPosition : transform.position; set { m_NextPosition = value; placed = true; } }
		public float remainingDistance => hasPath ? Vector3.Distance(nextPosition, m_Destination) : 0f;
		public Vector3 velocity { get; set; }
		public Vector3 desiredVelocity => !hasPath || isStopped || remainingDistance <= stoppingDistance ? Vector3.zero : (m_Destination - nextPosition).normalized * speed;
		public NavMeshPath path => new NavMeshPath(hasPath ? new[] { nextPosition, m_Destination } : new Vector3[0]);

		public bool SetDestination(Vector3 target)
		{
			if (!isOnNavMesh) return false;
			m_Destination = new Vector3(target.x, nextPosition.y, target.z);
			hasPath = true;
			return true;
		}

		public void ResetPath() { hasPath = false; velocity = Vector3.zero; }

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			m_NextPosition = newPosition;
			m_Offset = 0f;
			placed = true;
			hasPath = false;
			return true;
		}

		internal void Step(float dt)
		{
			if (!placed) { m_NextPosition = transform.position; placed = true; }
			if (updatePosition) m_NextPosition = transform.position - Vector3.up * m_Offset;
			Vector3 v = desiredVelocity;
			velocity = v;
			if (v != Vector3.zero)
			{
				m_NextPosition = Vector3.MoveTowards(m_NextPosition, m_Destination, speed * dt);
				if (updateRotation) { Vector3 flat = new Vector3(v.x, 0f, v.z); if (flat != Vector3.zero) transform.rotation = Quaternion.LookRotation(flat); }
			}
			// the transform stands baseOffset above the agent's place
			if (updatePosition) { transform.position = m_NextPosition + Vector3.up * baseOffset; m_Offset = baseOffset; }
		}
	}
}
