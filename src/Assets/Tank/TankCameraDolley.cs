using UnityEngine;

// The camera's dolly on the tank; told when the tank must hide from the camera for a while and when it jumped to a wall.
public class TankCameraDolley : MonoBehaviour
{
	[System.NonSerialized] public float hideTankUntil;
	[System.NonSerialized] public bool jumpedToWall;

	public void ForceTankToHideForSeconds(float seconds)
	{
		hideTankUntil = Time.time + seconds;
	}

	public void OnJumpedToWall()
	{
		jumpedToWall = true;
	}
}
