using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace FenriVo.Utility.System;

public static class UriExtensions
{
    public static Uri ThrowIfNullOrNotAbsolute(
        this Uri uri,
        [CallerArgumentExpression("uri")] string? parameterName = null)
    {
        uri.ThrowIfNull();

        // The same instance is returned so the check can be used inline in an assignment.
        return uri.IsAbsoluteUri
            ? uri
            : throw new ArgumentException("must be an absolute URI", parameterName);
    }

    public static Uri ThrowIfNullOrNotRelative(
        this Uri uri,
        [CallerArgumentExpression("uri")] string? parameterName = null)
    {
        uri.ThrowIfNull();

        // Absolute URIs throw here, the mirror image of the check above.
        return !uri.IsAbsoluteUri
            ? uri
            : throw new ArgumentException("must be a relative URI", parameterName);
    }

    /// <summary>Retrieves a value indicating whether the URI points to the local host.</summary>
    /// <param name="uri">The URI of which the local host's state should be checked.</param>
    /// <returns>True if the host of <paramref name="uri"/> is local; otherwise, false.</returns>
    [Pure]
    public static bool IsLocalhost(this Uri uri)
    {
        uri.ThrowIfNull();

        // Only these two exact host strings match; other loopback forms or host names return
        // false.
        return uri.Host == "localhost" || uri.Host == "127.0.0.1";
    }
}
