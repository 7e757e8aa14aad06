// Part of the Unity engine stand-in: Animator, holding its parameters and the state it was told to play; nothing is
// animated, but the clip of the state played (its controller's clip of that name) calls its events at their times.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		[System.NonSerialized] readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		[System.NonSerialized] readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		[System.NonSerialized] readonly HashSet<int> triggers = new HashSet<int>();
		public float speed = 1f;
		/// The state last played, and the triggers set since (not Unity API: what the stand-in reports).
		[System.NonSerialized] public string playingState;
		[System.NonSerialized] public readonly List<string> triggered = new List<string>();
		public RuntimeAnimatorController runtimeAnimatorController;
		[System.NonSerialized] float playTime;
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();

		public static int StringToHash(string name) { int hash = name.GetHashCode(); names[hash] = name; return hash; }

		public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
		public void SetFloat(int id, float value) => floats[id] = value;
		public float GetFloat(string name) => GetFloat(StringToHash(name));
		public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;
		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
		public void SetBool(int id, bool value) => bools[id] = value;
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) { triggers.Add(id); triggered.Add(names.TryGetValue(id, out string n) ? n : id.ToString()); }
		public void ResetTrigger(string name) => triggers.Remove(StringToHash(name));
		public void ResetTrigger(int id) => triggers.Remove(id);
		public void Play(string stateName) { playingState = stateName; playTime = 0f; }
		public void Play(string stateName, int layer) => Play(stateName);
		public void Play(string stateName, int layer, float normalizedTime) => Play(stateName);
		public void StopPlayback() { }

		/// Each frame: the events of the playing clip whose time has come in this frame are sent to the object's scripts.
		internal void Step(float deltaTime)
		{
			AnimationClip clip = runtimeAnimatorController == null ? null : System.Array.Find(runtimeAnimatorController.animationClips, c => c.name == playingState);
			if (clip == null) return;
			float from = playTime;
			playTime += deltaTime * speed;
			foreach (AnimationEvent e in clip.events)
				if (e.time >= from && e.time < playTime) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
