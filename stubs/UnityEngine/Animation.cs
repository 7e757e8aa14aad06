// Part of the Unity engine stand-in: Animation (legacy), holding its clips and the one playing; a played clip is playing
// until its length has passed at its speed. Nothing is animated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public AnimationClip[] clips = new AnimationClip[0];
		[System.NonSerialized] Dictionary<string, AnimationState> states;
		[System.NonSerialized] AnimationState playing;
		[System.NonSerialized] float playStart;

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new Dictionary<string, AnimationState>();
					foreach (AnimationClip c in clips.Concat(new[] { clip }).Where(c => c != null))
						states[c.name] = new AnimationState { clip = c };
				}
				return states;
			}
		}

		public AnimationState this[string name] => States.TryGetValue(name, out AnimationState s) ? s : null;

		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) { Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			playing = state;
			state.enabled = true;
			state.time = 0f;
			playStart = Time.time;
			return true;
		}

		public bool isPlaying => playing != null && (playing.speed == 0f || Time.time - playStart < playing.length / Mathf.Abs(playing.speed));
		public bool IsPlaying(string name) => isPlaying && playing.name == name;
		public void Stop() { if (playing != null) playing.enabled = false; playing = null; }
		public void Sample() { }
	}
}
