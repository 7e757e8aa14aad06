// Part of the Unity engine stand-in: the layout groups, which only hold their children; nothing is laid out.
using UnityEngine.EventSystems;
namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour { }
	public class GridLayoutGroup : LayoutGroup { }
	public class VerticalLayoutGroup : LayoutGroup { }
	public class HorizontalLayoutGroup : LayoutGroup { }

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
