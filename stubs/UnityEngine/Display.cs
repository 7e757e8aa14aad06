// Part of the Unity engine stand-in: Display, one 1920x1080 screen (nothing is drawn).
namespace UnityEngine
{
	public class Display
	{
		public static Display[] displays = { new Display() };

		public int systemWidth { get { return 1920; } }
		public int systemHeight { get { return 1080; } }
	}
}
