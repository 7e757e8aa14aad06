using System;

// The version of an asset bundle on the server ("assetBundleVersions" at login); shortCode is "android_" + the bundle's short code.
[Serializable]
public class AssetBundleS3Version
{
	public string shortCode;
	public int version;
}
