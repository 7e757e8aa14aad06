// Part of the Unity engine stand-in: SystemInfo. Each start of the program (Engine.Reset) is a device of its own.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; internal set; } = System.Guid.NewGuid().ToString("N");
	}
}
