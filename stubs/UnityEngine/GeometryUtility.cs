// Part of the Unity engine stand-in: GeometryUtility's test of a box against planes.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		/// True unless the box lies wholly behind one of the planes.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes)
			{
				Vector3 e = bounds.extents, n = plane.normal;
				float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
				if (plane.GetDistanceToPoint(bounds.center) + reach < 0f) return false;
			}
			return true;
		}
	}
}
