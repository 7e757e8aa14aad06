// Part of the Unity engine stand-in: WheelHit, a wheel's contact with the ground.
namespace UnityEngine
{
	public struct WheelHit
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;
	}
}
