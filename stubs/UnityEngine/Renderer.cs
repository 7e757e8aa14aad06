// Part of the Unity engine stand-in: Renderer, holding its materials and whether it is enabled; its bounds are a unit box at its transform.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		public Material[] materials = new Material[0];

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public Material material { get => materials.Length > 0 ? materials[0] : null; set => materials = new[] { value }; }
		public Material sharedMaterial { get => material; set => material = value; }
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
		public string sortingLayerName = "Default";
		public int sortingLayerID;
		public int sortingOrder;
	}
}
