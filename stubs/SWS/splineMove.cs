// Stand-in for Simple Waypoint System (SWS): splineMove, which moves its object along a path's waypoints at its speed (in
// straight lines from one to the next, turning to the next when asked), from startPoint, backwards when reverse, and stops at
// the path's end. moveToPath first goes to the start point; without it the object starts there.
using UnityEngine;

namespace SWS
{
	public class splineMove : MonoBehaviour
	{
		public PathManager pathContainer;
		public float speed = 5f;
		public float rotationSpeed = 360f;
		public bool reverse;
		public int startPoint;
		public bool moveToPath;
		public bool lookAtNextWaypoint;
		public int currentPoint;

		[System.NonSerialized] Vector3[] points;

		public void SetPath(PathManager path)
		{
			pathContainer = path;
			points = path.GetPathPoints();
			if (reverse) System.Array.Reverse(points);
			currentPoint = Mathf.Clamp(startPoint, 0, points.Length - 1);
			if (!moveToPath && points.Length > 0) transform.position = points[currentPoint];
		}

		public void ChangeSpeed(float value)
		{
			speed = value;
		}

		public bool IsRunning()
		{
			return points != null;
		}

		public void Stop()
		{
			points = null;
		}

		void Update()
		{
			if (points == null) return;
			Vector3 next = points[currentPoint];
			if (lookAtNextWaypoint && next != transform.position)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(next - transform.position), rotationSpeed * Time.deltaTime);
			transform.position = Vector3.MoveTowards(transform.position, next, speed * Time.deltaTime);
			if (transform.position == next && ++currentPoint >= points.Length) points = null;
		}
	}
}
