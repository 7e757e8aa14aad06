// Part of the Unity engine stand-in: Screen holds the resolution the game sets (nothing is drawn).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		/// The whole screen: no notch or rounded corner cuts into it.
		public static Rect safeArea => new Rect(0f, 0f, width, height);

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}
