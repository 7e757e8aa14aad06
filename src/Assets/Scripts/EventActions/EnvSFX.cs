// The environment's sound effects.
public enum EnvSFX
{
	/// <summary>
	/// Values index EnvSoundList.clips, so inserting or reordering members shifts every clip.
	/// </summary>
	InsectHatched,
	HiveDestroyed,
	TreeFall,
	StoneFall,
	MetalFall
}
