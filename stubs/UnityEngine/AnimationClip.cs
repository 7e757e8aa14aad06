// Part of the Unity engine stand-in: AnimationClip, a named clip of a length; art has no file here.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
	}
}
