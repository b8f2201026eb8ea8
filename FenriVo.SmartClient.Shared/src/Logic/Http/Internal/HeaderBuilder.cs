using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

/// <summary>
/// Builder for HTTP headers.
/// </summary>
internal sealed class HeaderBuilder
{
    /// <summary>
    /// Headers.
    /// </summary>
    private readonly Dictionary<String, String> headers;

    /// <summary>
    /// Constructor.
    /// </summary>
    public HeaderBuilder(IReadOnlyDictionary<String, String>? headers = null)
    {
        // The input is copied so that later Add calls never change the caller's dictionary.
        this.headers = headers?.ToDictionary() ?? [];
    }

    /// <summary>
    /// Adding header to builder.
    /// </summary>
    public HeaderBuilder Add(String key, String value)
    {
        key.ThrowIfNull(nameof(key));
        value.ThrowIfNull(nameof(value));

        // Dictionary.Add throws on a duplicate key, so a header can be added only once per
        // builder.
        this.headers.Add(key, value);

        return this;
    }

    /// <summary>
    /// Building the headers.
    /// </summary>
    public IReadOnlyDictionary<String, String> Build()
    {
        // Each Build returns a fresh copy, so adding more headers afterwards does not change
        // dictionaries already built.
        return this.headers.ToDictionary();
    }
}
