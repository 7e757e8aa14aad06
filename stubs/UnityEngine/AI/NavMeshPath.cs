// Part of the Unity engine stand-in: NavMeshPath, the corners of an agent's straight path.
namespace UnityEngine.AI
{
	public class NavMeshPath
	{
		public NavMeshPath() { corners = new Vector3[0]; }
		internal NavMeshPath(Vector3[] corners) { this.corners = corners; }
		public Vector3[] corners { get; private set; }
	}
}
