// Stand-in for Introloop's E7.Introloop.IntroloopAudio: a music asset with an intro and a loop (nothing is heard).
using UnityEngine;

namespace E7.Introloop
{
	public class IntroloopAudio : ScriptableObject
	{
	}
}
