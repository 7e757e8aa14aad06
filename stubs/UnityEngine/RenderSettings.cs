// Part of the Unity engine stand-in: RenderSettings, the scene's fog settings, held.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = Color.gray;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
	}
}
