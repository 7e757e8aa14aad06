using System;
using UnityEngine;

[Serializable]
public class ServerStatus {
	public bool isMaintenancing;
	public string gameVersion;

	/// <summary>
	/// Compare client version with the server version. Will return TRUE if server version is higher.
	/// </summary>
	/// <param name="clientGameVersion">Client game version.</param>
	/// <returns></returns>
	public bool IsOutdated(string clientGameVersion)
	{
		Debug.Log("serverVersion: " + gameVersion + ", clientGameVersion: " + clientGameVersion);
		// A missing server version never reports the client as outdated.
		if (string.IsNullOrEmpty(gameVersion))
		{
			Debug.LogError("Set the gameVersion info in gamespark");
			return false;
		}
		// Parts are compared as integers, so server "1.10.0" beats client "1.9.3". int.Parse
		// throws on any non-numeric part.
		string[] versions = clientGameVersion.Split('.');
		string[] serverVersions = gameVersion.Split('.');
		if (versions.Length != 3 || serverVersions.Length != 3)
		{
			Debug.LogError("Both client and server version must have the format x.y.z Note: x or y or z could be a number larger than 9");
			return false;
		}

		for (int i = 0; i < versions.Length; ++i)
		{
			int serVer = int.Parse(serverVersions[i]);
			int clientVer = int.Parse(versions[i]);
			if (serVer > clientVer)
			{
				return true;
			}
			if (serVer < clientVer)
			{
				return false;
			}
		}
		// Equal versions are not outdated.
		return false;
	}
}
