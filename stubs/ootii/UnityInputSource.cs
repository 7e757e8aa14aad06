// Stand-in for ootii's input (com.ootii.Input): UnityInputSource, the input source a driver reads. There is no keyboard or
// joystick here: its movement stays at rest.
using UnityEngine;

namespace com.ootii.Input
{
	public class UnityInputSource : MonoBehaviour, IInputSource
	{
		public bool _IsEnabled = true;

		public bool IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; } }
		public float MovementX { get { return 0f; } }
		public float MovementY { get { return 0f; } }
	}
}
