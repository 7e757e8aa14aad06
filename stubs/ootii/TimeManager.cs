// Stand-in for ootii's timing (com.ootii.Timing): TimeManager's smoothed delta time is the frame's delta time.
using UnityEngine;

namespace com.ootii.Timing
{
	public static class TimeManager
	{
		public static float SmoothedDeltaTime { get { return Time.deltaTime; } }
	}
}
