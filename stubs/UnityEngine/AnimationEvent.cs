// Part of the Unity engine stand-in: AnimationEvent, a function that a clip calls on its object's scripts at a time of the clip.
namespace UnityEngine
{
	public class AnimationEvent
	{
		public string functionName;
		public float time;
	}
}
