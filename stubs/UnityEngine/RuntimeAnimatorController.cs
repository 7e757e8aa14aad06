// Part of the Unity engine stand-in: RuntimeAnimatorController, the clips of an Animator's states (a state plays the clip of its name).
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}
}
