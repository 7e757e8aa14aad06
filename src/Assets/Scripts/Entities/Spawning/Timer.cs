/*
 * Counts time from Start on one of two clocks and gives the time left, the time passed and the
 * share left, plus m:ss strings. Until Start is called, the start time is 0, so the time passed is
 * the whole clock reading.
 */
using UnityEngine;

// A countdown started with a duration, on the game's clock (scaled time) or else on the real one.
public class Timer
{
	private bool useGameTime;
	private float startTime;

	public float duration;

	public Timer(bool useGameTime)
	{
		this.useGameTime = useGameTime;
	}

	private float now
	{
		get { return useGameTime ? Time.time : Time.realtimeSinceStartup; }
	}

	public void Start(float duration)
	{
		this.duration = duration;
		startTime = now;
	}

	public float timeElapsed
	{
		get { return now - startTime; }
	}

	public float timeRemaining
	{
		get { return Mathf.Max(0f, duration - timeElapsed); }
	}

	public float percentTimeRemaining
	{
		get { return duration <= 0f ? 0f : timeRemaining / duration; }
	}

	public string formattedTimeRemainingString
	{
		get { return Format(Mathf.CeilToInt(timeRemaining)); }
	}

	public string formattedElapsedTimeString
	{
		get { return Format(Mathf.FloorToInt(Mathf.Min(timeElapsed, duration))); }
	}

	private static string Format(int seconds)
	{
		// Whole minutes, then seconds padded to two digits: 125 gives "2:05". The time left rounds
		// up, so 0.2 s still shows "0:01". The time passed rounds down and stops at the duration.
		return (seconds / 60) + ":" + (seconds % 60).ToString("00");
	}
}
