// Part of the Unity engine stand-in: ParticleSystem, holding whether it plays; a played system is alive for its duration
// (looping ones until stopped), a stopped one is not. Nothing is drawn.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		public bool playOnAwake = true;
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] float m_Start;
		[System.NonSerialized] bool m_Started;

		void Awake() { if (playOnAwake) Play(); }

		public bool isPlaying => m_Playing && (loop || Time.time - m_Start < duration);
		public bool isStopped => !isPlaying;
		public bool isEmitting => isPlaying;
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren) => isPlaying;

		public void Play() => Play(true);
		public void Play(bool withChildren) { m_Playing = true; m_Start = Time.time; m_Started = true; }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) => m_Playing = false;
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => m_Playing = false;
		public void Clear() { }
		public void Pause() => m_Playing = false;
	}
}
