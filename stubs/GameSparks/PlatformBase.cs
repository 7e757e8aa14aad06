// Stand-in for the GameSparks Unity SDK's GameSparks.Platforms.PlatformBase: the component that knows the device and the session's player.
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Platforms
{
	public class PlatformBase : MonoBehaviour
	{
		public string DeviceId
		{
			get { return GS.DeviceId; }
		}

		public string UserId
		{
			get { return GS.UserId; }
		}
	}
}
