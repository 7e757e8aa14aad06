// Part of the Unity engine stand-in: NavMesh. There is no baked navmesh: every point asked is on it.
namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		public Vector3 position;
		public float distance;
		public bool hit;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// maxDistance and areaMask are ignored and every call succeeds; in Unity, a point with
			// no navmesh within maxDistance gives false.
			hit = new NavMeshHit { position = sourcePosition, distance = 0f, hit = true };
			return true;
		}
	}
}
