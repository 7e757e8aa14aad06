// Part of the Unity engine stand-in: AnimationClip, a named clip of a length with its events; art has no file here.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
		public AnimationEvent[] events = new AnimationEvent[0];
	}
}
