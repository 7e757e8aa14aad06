// Stand-in for Simple Waypoint System (SWS): WaypointManager, the paths of the scene by name (its PathManager children, on Awake).
using System.Collections.Generic;
using UnityEngine;

namespace SWS
{
	public class WaypointManager : MonoBehaviour
	{
		static readonly Dictionary<string, PathManager> paths = new Dictionary<string, PathManager>();

		public Dictionary<string, PathManager> Paths { get { return paths; } }

		void Awake()
		{
			foreach (PathManager path in GetComponentsInChildren<PathManager>()) paths[path.name] = path;
		}

		void OnDestroy()
		{
			foreach (PathManager path in GetComponentsInChildren<PathManager>()) paths.Remove(path.name);
		}
	}
}
