// Part of the Unity engine stand-in: WheelFrictionCurve, a wheel's friction, held as values.
namespace UnityEngine
{
	public struct WheelFrictionCurve
	{
		public float extremumSlip;
		public float extremumValue;
		public float asymptoteSlip;
		public float asymptoteValue;
		public float stiffness;
	}
}
