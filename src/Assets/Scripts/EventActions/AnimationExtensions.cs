using System;
using System.Collections;
using UnityEngine;

public static class AnimationExtensions
{
	/// Plays the clip and waits for its end, on the game's clock or, when not using the time scale, on the real one, moving the clip on
	/// with it (so it plays while paused).
	public static IEnumerator PlayRT(this Animation animation, string clipName, bool useTimeScale, Action onComplete)
	{
		AnimationState state = animation[clipName];
		animation.Play(clipName);
		// Zero speed counts as 1 to keep duration finite; negative speed counts by its size. A 2 s
		// clip at speed 0.5 lasts 4 s.
		float speed = Mathf.Abs(state.speed) > 0f ? Mathf.Abs(state.speed) : 1f;
		float duration = state.length / speed;
		if (useTimeScale)
		{
			yield return new WaitForSeconds(duration);
		}
		else
		{
			// the game's clock may stand still (paused): move the clip on with the real one
			float start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - start < duration)
			{
				yield return null;
				// Clamped so the last sample lands exactly on the clip's end.
				state.time = Mathf.Min(Time.realtimeSinceStartup - start, duration) * speed;
				animation.Sample();
			}
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
