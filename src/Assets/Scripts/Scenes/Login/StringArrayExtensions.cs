// Logging help for string arrays.
public static class StringArrayExtensions
{
	public static string ToStringFull(this string[] items)
	{
		// {"a", "b"} gives "[a, b]"; an empty array gives "[]".
		return "[" + string.Join(", ", items) + "]";
	}
}
