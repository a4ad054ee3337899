/*
 * Gives the current UTC time as whole milliseconds since the Unix epoch, dropping any fraction in
 * the cast to long.
 */
using System;

public static class TimeUtils
{
    private static readonly DateTime Jan1st1970 = new DateTime
    (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long CurrentTimeMillis()
    {
        return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
    }
}
