// Part of the Unity engine stand-in: Collider, the base of the shapes. Its bounds are an axis-aligned box around its transform;
// the frame loop reports triggers and collisions when bounds start, stay or stop overlapping (see Physics).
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
				Vector3 s = transform.lossyScale;
				Vector3 e = Vector3.Scale(LocalExtents, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), e * 2f);
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
		public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
	}
}
