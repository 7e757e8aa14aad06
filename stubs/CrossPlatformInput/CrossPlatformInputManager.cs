// Stand-in for Unity Standard Assets' CrossPlatformInput (UnityStandardAssets.CrossPlatformInput): CrossPlatformInputManager and its
// virtual axes, which an on-screen joystick sets (here the host's `joystick X Y` command) and the game reads by name. An axis
// that nothing has set reads 0.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		public class VirtualAxis
		{
			public string name { get; private set; }
			public float GetValue { get; private set; }

			public VirtualAxis(string name)
			{
				this.name = name;
			}

			public void Update(float value)
			{
				GetValue = value;
			}
		}

		static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

		public static bool AxisExists(string name)
		{
			return axes.ContainsKey(name);
		}

		public static void RegisterVirtualAxis(VirtualAxis axis)
		{
			axes[axis.name] = axis;
		}

		public static void UnRegisterVirtualAxis(string name)
		{
			axes.Remove(name);
		}

		public static VirtualAxis VirtualAxisReference(string name)
		{
			VirtualAxis axis;
			return axes.TryGetValue(name, out axis) ? axis : null;
		}

		public static float GetAxis(string name)
		{
			VirtualAxis axis;
			return axes.TryGetValue(name, out axis) ? axis.GetValue : 0f;
		}

		public static void SetAxis(string name, float value)
		{
			if (!AxisExists(name)) RegisterVirtualAxis(new VirtualAxis(name));
			axes[name].Update(value);
		}

		public static void SetAxisZero(string name)
		{
			SetAxis(name, 0f);
		}
	}
}
