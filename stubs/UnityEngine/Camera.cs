// Part of the Unity engine stand-in: Camera, which holds its settings; nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float aspect = 1f;
		public int renderCount;

		public void Render() { renderCount++; }
	}
}
