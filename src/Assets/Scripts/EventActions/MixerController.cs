using UnityEngine;
using UnityEngine.Audio;

// The scene's audio mixer outputs that sources are routed to.
public class MixerController : MonoBehaviour
{
	/// <summary>
	/// ActionPlayEnvSound routes its sources here.
	/// </summary>
	public AudioMixerGroup SoundEffect;
}
