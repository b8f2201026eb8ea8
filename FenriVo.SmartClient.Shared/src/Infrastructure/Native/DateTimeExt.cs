/*
 * Converts a count of seconds since the Unix epoch into a DateTime.
 */
using System;

namespace FenriVo.SmartClient.Shared.Infrastructure.Native;

public static class DateTimeExt
{
    public static DateTime FromNativeTime(long time) => new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(time);
}
