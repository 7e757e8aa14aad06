// Part of the Unity engine stand-in: NavMeshObstacle, holding its settings; there is no navmesh to carve.
namespace UnityEngine.AI
{
	public class NavMeshObstacle : Behaviour
	{
		public float radius = 0.5f;
		public float height = 2f;
		public bool carving;
	}
}
