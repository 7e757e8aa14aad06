using UnityEngine;

// Follows its path's points in order at its speed, facing its way, and is told once it has reached the last one.
public class MedalBossPathFollower : MonoBehaviour
{
	public Transform[] path = new Transform[0];
	public float speed = 10f;

	private int nextPoint;
	private bool finished;

	protected virtual void Update()
	{
		if (finished)
		{
			return;
		}
		if (nextPoint >= path.Length)
		{
			finished = true;
			OnFinishedFollowingPath();
			return;
		}
		Vector3 target = path[nextPoint].position;
		Vector3 way = target - transform.position;
		if (way != Vector3.zero)
		{
			transform.rotation = Quaternion.LookRotation(way);
		}
		transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
		if (transform.position == target)
		{
			nextPoint++;
		}
	}

	protected virtual void OnFinishedFollowingPath()
	{
	}
}
