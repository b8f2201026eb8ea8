namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

/// <summary>
/// HTTP content extensions.
/// </summary>
public static class HttpContentExtension
{
    /// <summary>
    /// Extends HTTP content object with header.
    /// </summary>
    /// <param name="content">HTTP content object.</param>
    /// <param name="headerName">Header name.</param>
    /// <param name="headerValue">Header value.</param>
    /// <returns>HTTP content object with header.</returns>
    public static HttpContent AddHeader(
        this HttpContent content,
        String headerName,
        String headerValue)
    {
        // These are content headers, not request headers; the call throws if the name belongs to
        // the request header collection.
        content.Headers.Add(headerName, headerValue);

        return content;
    }
}
