// Part of the Unity engine stand-in: WheelCollider. There are no wheel physics: it holds its friction curves, and the wheel never
// reports ground contact.
namespace UnityEngine
{
	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			return false;
		}
	}
}
