// Part of the Unity engine stand-in: Animator, which holds its parameters; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

		public static int StringToHash(string name) => name.GetHashCode();
		public void SetBool(int id, bool value) { bools[id] = value; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public bool GetBool(int id) => bools.TryGetValue(id, out bool value) && value;
		public bool GetBool(string name) => GetBool(StringToHash(name));
	}
}
