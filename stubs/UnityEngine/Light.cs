// Part of the Unity engine stand-in: Light, holding its settings; nothing is lit.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
	}
}
