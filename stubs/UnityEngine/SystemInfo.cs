// Part of the Unity engine stand-in: SystemInfo. The device is the data folder: another folder is another device.
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
			=> System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath))).ToLowerInvariant();
	}
}
