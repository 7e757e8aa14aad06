// Stand-in for Simple Waypoint System (SWS): navMove, which sends its NavMeshAgent to a path's waypoints one after the other
// (from startPoint, backwards when reverse) and stops at the path's end.
using UnityEngine;
using UnityEngine.AI;

namespace SWS
{
	public class navMove : MonoBehaviour
	{
		public PathManager pathContainer;
		public bool reverse;
		public int startPoint;
		public bool moveToPath;
		public int currentPoint;

		[System.NonSerialized] Vector3[] points;
		[System.NonSerialized] NavMeshAgent agent;

		public void SetPath(PathManager path)
		{
			agent = GetComponent<NavMeshAgent>();
			pathContainer = path;
			points = path.GetPathPoints();
			if (reverse) System.Array.Reverse(points);
			currentPoint = Mathf.Clamp(moveToPath ? startPoint : startPoint + 1, 0, points.Length - 1);
			if (!moveToPath && points.Length > 0) agent.Warp(points[Mathf.Clamp(startPoint, 0, points.Length - 1)]);
			agent.SetDestination(points[currentPoint]);
		}

		public void ChangeSpeed(float value)
		{
			GetComponent<NavMeshAgent>().speed = value;
		}

		public bool IsRunning()
		{
			return points != null;
		}

		public void Stop()
		{
			points = null;
			if (agent != null && agent.enabled) agent.ResetPath();
		}

		void Update()
		{
			if (points == null || agent.remainingDistance > agent.stoppingDistance + 0.01f) return;
			if (++currentPoint >= points.Length) { points = null; return; }
			agent.SetDestination(points[currentPoint]);
		}
	}
}
