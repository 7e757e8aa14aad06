// Part of the Unity engine stand-in: UnityEngine.Audio's AudioMixerGroup, a named output; nothing is heard.
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
