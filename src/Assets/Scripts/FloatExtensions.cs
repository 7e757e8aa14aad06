public static class FloatExtensions
{
	/// The value's place between from1 and to1, put at the same place between from2 and to2.
	public static float Remap(this float value, float from1, float to1, float from2, float to2)
	{
		return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}
}
