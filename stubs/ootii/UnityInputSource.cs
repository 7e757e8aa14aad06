// Stand-in for ootii's input (com.ootii.Input): UnityInputSource, the input source a driver reads. There is no keyboard here: its
// movement is the "Horizontal" and "Vertical" virtual axes of CrossPlatformInput, which the on-screen joystick sets.
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace com.ootii.Input
{
	public class UnityInputSource : MonoBehaviour, IInputSource
	{
		public bool _IsEnabled = true;
		public string HorizontalAxis = "Horizontal";
		public string VerticalAxis = "Vertical";

		public bool IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; } }
		public float MovementX { get { return CrossPlatformInputManager.GetAxis(HorizontalAxis); } }
		public float MovementY { get { return CrossPlatformInputManager.GetAxis(VerticalAxis); } }
	}
}
