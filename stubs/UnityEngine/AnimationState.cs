// Part of the Unity engine stand-in: AnimationState, a clip's playback settings in an Animation.
namespace UnityEngine
{
	public class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name => clip?.name;
		public float speed = 1f;
		public float time;
		public float length => clip == null ? 0f : clip.length;
		public float normalizedTime { get => length <= 0f ? 0f : time / length; set => time = value * length; }
		public bool enabled;
	}
}
