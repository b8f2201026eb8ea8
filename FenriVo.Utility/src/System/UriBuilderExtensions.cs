/*
 * Appends text to UriBuilder.Path in place, with no separator, and returns the same builder for
 * chaining.
 */
namespace FenriVo.Utility.System;

public static class UriBuilderExtensions
{
    public static UriBuilder ExtendPath(this UriBuilder builder, string pathExtension)
    {
        builder.ThrowIfNull();

        builder.Path += pathExtension;
        return builder;
    }
}
