/*
 * Formats an Authorization header value in the Bearer scheme, e.g. "Bearer abc".
 */
using FenriVo.Utility.System;

namespace FenriVo.Utility.Net.Http;

public static class Authorization
{
    public static string Bearer(string token)
    {
        token.ThrowIfNull();

        return $"Bearer {token}";
    }
}
