// Part of the Unity engine stand-in: GUIStyle, the immediate-mode GUI's text style, held; nothing is drawn.
namespace UnityEngine
{
	public class GUIStyle
	{
		public FontStyle fontStyle;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUIStyleState
	{
		public Color textColor;
	}
}
