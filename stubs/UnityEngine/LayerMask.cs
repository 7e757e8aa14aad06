// Part of the Unity engine stand-in: LayerMask, a bit per layer.
namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;

		public int value { get => m_Mask; set => m_Mask = value; }

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static int GetMask(params string[] layerNames) => 0;
		public static int NameToLayer(string layerName) => -1;
		/// No layer has a name here.
		public static string LayerToName(int layer) => "";
	}
}
