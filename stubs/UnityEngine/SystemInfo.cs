// Part of the Unity engine stand-in: SystemInfo. As with the GameSparks stand-in's device id, each start of the program is a device of its own.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; } = System.Guid.NewGuid().ToString("N");
	}
}
