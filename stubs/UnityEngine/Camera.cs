// Part of the Unity engine stand-in: Camera, holding its settings; nothing is drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// Stays 1 unless set; Unity derives it from the screen's proportions.
		/// </summary>
		public float aspect = 1f;
		public float farClipPlane = 1000f;
		public float nearClipPlane = 0.3f;
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;

		/// <summary>
		/// Any camera found, whatever its tag; Unity picks the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => FindObjectOfType<Camera>();

		public void Render() { }

		// A perspective (or orthographic) projection onto a screen of Screen.width x Screen.height pixels.
		Vector3 Half(float depth) => orthographic
			? new Vector3(orthographicSize * aspect, orthographicSize, 1f)
			: new Vector3(Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * aspect * depth, Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth, 1f);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector3 half = Half(local.z);
			return new Vector3((local.x / half.x + 1f) * 0.5f * Screen.width, (local.y / half.y + 1f) * 0.5f * Screen.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 half = Half(position.z);
			Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * half.x, (position.y / Screen.height * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
			return new Ray(transform.position, ScreenToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position);
		}
	}
}
