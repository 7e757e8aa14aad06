// Stand-in for Simple Waypoint System (SWS): PathManager, a path of waypoints (the transforms it holds, in order).
using System.Linq;
using UnityEngine;

namespace SWS
{
	public class PathManager : MonoBehaviour
	{
		public Transform[] waypoints = new Transform[0];

		public Vector3[] GetPathPoints(bool local = false)
		{
			return waypoints.Select(w => local ? w.localPosition : w.position).ToArray();
		}

		public Transform GetWaypoint(int index)
		{
			return waypoints[index];
		}

		public int GetWaypointCount()
		{
			return waypoints.Length;
		}
	}
}
