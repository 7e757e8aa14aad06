// Part of the Unity engine stand-in: LineRenderer, a Renderer holding its points; nothing is drawn.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];

		public int positionCount { get => positions.Length; set => System.Array.Resize(ref positions, value); }
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
		public Vector3 GetPosition(int index) => positions[index];
	}
}
