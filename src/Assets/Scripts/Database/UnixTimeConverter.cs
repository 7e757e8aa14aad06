/*
 * Converts between DateTime and seconds since the 1970 UTC epoch.
 */
using System;

// UNIX time in seconds (UTC).
public static class UnixTimeConverter
{
	static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static DateTime FromUnixTime(long unixTime)
	{
		return epoch.AddSeconds(unixTime);
	}

	public static long ToUnixTime(DateTime date)
	{
		// Local times become UTC first; the cast drops fractional seconds.
		return (long)(date.ToUniversalTime() - epoch).TotalSeconds;
	}
}
