// Part of the Unity engine stand-in: Collider, the base of the shapes. Its bounds are the axis-aligned box that encloses its
// shape as its transform turns and scales it; the frame loop reports triggers and collisions when bounds start, stay or stop
// overlapping (see Physics).
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool isTrigger;
		public Vector3 center;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }

		public Rigidbody attachedRigidbody => gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody>();

		/// The shape's half extents before the transform's scale.
		internal virtual Vector3 LocalExtents => Vector3.one * 0.5f;

		public Bounds bounds
		{
			get
			{
				Vector3 e = Vector3.Scale(LocalExtents, transform.lossyScale), size = Vector3.zero;
				Quaternion rotation = transform.rotation;
				for (int i = 0; i < 3; i++) // each half extent, turned, projected onto the world's axes
				{
					Vector3 axis = Vector3.zero;
					axis[i] = e[i];
					axis = rotation * axis;
					size += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
				}
				return new Bounds(transform.TransformPoint(center), size * 2f);
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
		public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
	}
}
