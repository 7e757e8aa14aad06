// Part of the Unity engine stand-in: Camera, holding its settings; nothing is drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float aspect = 1f;
		public float farClipPlane = 1000f;
		public float nearClipPlane = 0.3f;
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;

		public static Camera main => FindObjectOfType<Camera>();

		public void Render() { }
	}
}
