using UnityEngine;

// Puts its object at the target's world position every frame (in LateUpdate when asked), and on the chosen axes its rotation.
public class CopyWorldPosition : MonoBehaviour
{
	public Transform target;
	public bool copyRotationX;
	public bool copyRotationY;
	public bool copyRotationZ;
	public bool lateUpdate;

	void Update()
	{
		if (!lateUpdate)
		{
			Copy();
		}
	}

	void LateUpdate()
	{
		if (lateUpdate)
		{
			Copy();
		}
	}

	void Copy()
	{
		if (target == null)
		{
			return;
		}
		transform.position = target.position;
		Vector3 own = transform.eulerAngles, other = target.eulerAngles;
		transform.eulerAngles = new Vector3(copyRotationX ? other.x : own.x, copyRotationY ? other.y : own.y, copyRotationZ ? other.z : own.z);
	}
}
