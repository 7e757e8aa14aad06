// Part of the Unity engine stand-in: MeshRenderer, a Renderer; nothing is drawn.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
