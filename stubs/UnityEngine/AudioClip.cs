// Part of the Unity engine stand-in: AudioClip, a sound asset. There is no sound here: a blank placeholder that keeps its name and a length.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
	}
}
