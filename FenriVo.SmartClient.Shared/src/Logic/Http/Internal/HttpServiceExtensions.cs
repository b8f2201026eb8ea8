/*
 * Adds typed request and response handling on top of IHttpService. Each helper adds an Accept
 * header from the MediaTypeConfiguration, sends through the service, and hands the response to
 * ParseResponseAsync. That method deserializes a 2xx body with the configuration's response
 * formatter. For any other status it reads the body as an Error and throws RemoteServerException,
 * and a read or parse failure is wrapped in that same exception type. Request bodies are built
 * with the configuration's request formatter or as multipart form data.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

internal static class HttpServiceExtensions
{
    /// <summary>
    /// Makes an HTTP GET request with request headers expecting an instance of <typeparamref name="TResponse"/> down.
    /// </summary>
    public static async Task<TResponse> GetAsync<TResponse>(
        this IHttpService service,
        Uri requestUri,
        MediaTypeConfiguration mediaType,
        IReadOnlyDictionary<String, String> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        service.ThrowIfNull(nameof(service));
        requestUri.ThrowIfNull(nameof(requestUri));
        requestHeaders.ThrowIfNull(nameof(requestHeaders));

        cancellationToken.ThrowIfCancellationRequested();

        // The inner await completes the request before parsing starts, and the Accept header is
        // added to a copy so the caller's dictionary is not changed.
        return await ParseResponseAsync<TResponse>(
            await service.GetAsync(requestUri, AddAcceptHeader(requestHeaders, mediaType), timeout, cancellationToken),
            mediaType,
            cancellationToken);
    }

    /// <summary>
    /// Makes an HTTP POST request with request headers extecting an instance of <typeparamref name="TResponse"/> down.
    /// </summary>
    public static async Task<TResponse> PostAsync<TRequest, TResponse>(
        this IHttpService service,
        Uri requestUri,
        TRequest value,
        MediaTypeConfiguration mediaType,
        IReadOnlyDictionary<String, String> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        service.ThrowIfNull(nameof(service));
        requestUri.ThrowIfNull(nameof(requestUri));
        requestHeaders.ThrowIfNull(nameof(requestHeaders));

        cancellationToken.ThrowIfCancellationRequested();

        // ObjectContent serializes value with the request formatter when the body is written, and
        // the formatter also supplies the body's content type.
        ObjectContent<TRequest> content = new(value, mediaType.RequestFormatter);

        HttpResponseMessage response =
            await service.PostAsync(requestUri, content, AddAcceptHeader(requestHeaders, mediaType), timeout, cancellationToken);

        return await ParseResponseAsync<TResponse>(response, mediaType, cancellationToken);
    }

    public static async Task<TResponse> PostFormAsync<TResponse>(
        this IHttpService service,
        Uri requestUri,
        FormDataCollection formData,
        MediaTypeConfiguration mediaType,
        IReadOnlyDictionary<String, String> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        service.ThrowIfNull(nameof(service));
        requestUri.ThrowIfNull(nameof(requestUri));
        formData.ThrowIfNull(nameof(formData));
        requestHeaders.ThrowIfNull(nameof(requestHeaders));

        cancellationToken.ThrowIfCancellationRequested();

        // The form data goes through PostAsync like any other value, so mediaType.RequestFormatter
        // encodes it and PostAsync adds the Accept header.
        return await service.PostAsync<FormDataCollection, TResponse>(requestUri, formData, mediaType, requestHeaders, timeout, cancellationToken);
    }

    public static async Task<TResponse> PostMultipartFormAsync<TResponse>(
        this IHttpService service,
        Uri requestUri,
        Dictionary<String, HttpContent> parts,
        MediaTypeConfiguration mediaType,
        IReadOnlyDictionary<String, String> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        service.ThrowIfNull(nameof(service));
        requestUri.ThrowIfNull(nameof(requestUri));
        parts.ThrowIfNull(nameof(parts));
        requestHeaders.ThrowIfNull(nameof(requestHeaders));

        cancellationToken.ThrowIfCancellationRequested();

        // The collection expression calls the parameterless constructor, which generates the
        // multipart boundary.
        MultipartFormDataContent content = [];

        foreach (KeyValuePair<String, HttpContent> part in parts)
        {
            // Each dictionary key becomes the part's form field name and every part gets the same
            // file name "fn"; other headers already on a part, such as its content type, stay as
            // they are.
            content.Add(part.Value, part.Key, "fn");
        }

        return await ParseResponseAsync<TResponse>(
            await service.PostAsync(requestUri, content, AddAcceptHeader(requestHeaders, mediaType), timeout, cancellationToken),
            mediaType,
            cancellationToken);
    }

    /// <summary>
    /// Parses an HTTP response expecting an instance of <typeparamref name="TResponse"/> down.
    /// </summary>
    /// <typeparam name="TResponse">The type of response object expected down.</typeparam>
    /// <param name="response">The HTTP response message to parse response.</param>
    /// <param name="mediaType">Contains the possible readers/writers used for the HTTP transport.</param>
    /// <returns>Parsed object on success.</returns>
    /// <exception cref="RemoteServerException">Thrown when the HTTP response indicates error (the status code is not 2XX).</exception>
    /// <exception cref="RemoteServerException">Thrown when the deserialization fails.</exception>
    private static async Task<TResponse> ParseResponseAsync<TResponse>(
        HttpResponseMessage response,
        MediaTypeConfiguration mediaType,
        CancellationToken cancellationToken)
    {
        // Status 200 through 299 counts as success, so for example a 204 still goes through
        // ReadAsAsync.
        if (response.IsSuccessStatusCode)
        {
            try
            {
                return await response.Content.ReadAsAsync<TResponse>([mediaType.ResponseFormatter], cancellationToken);
            }
            catch (Exception ex)
            {
                // A deserialization failure becomes RemoteServerException with no raw text, and
                // the original error is kept as the inner exception.
                throw new RemoteServerException(response, null, ex);
            }
        }

        // The body is read once as text so it can be kept for the exception and also parsed; it is
        // turned back into UTF-8 bytes for the formatter.
        String rawError = await response.Content.ReadAsStringAsync(cancellationToken);

        try
        {
            MemoryStream stream = new(Encoding.UTF8.GetBytes(rawError));

            // response.Content is passed so the formatter can use its headers, such as the
            // declared content type, while it reads from the copied stream.
            Error error = (Error)await mediaType.ResponseFormatter
                .ReadFromStreamAsync(typeof(Error), stream, response.Content, null, cancellationToken);

            // This is thrown inside the try on purpose; the filter below lets it through instead
            // of wrapping it again.
            throw new RemoteServerException(response, rawError, error);
        }
        catch (Exception ex) when (ex is not RemoteServerException)
        {
            // A body that cannot be read as Error, for example an HTML error page, still yields
            // RemoteServerException carrying the raw text and the parse exception.
            throw new RemoteServerException(response, rawError, ex);
        }
    }

    /// <summary>
    /// Builds a new dictionary so the caller's headers stay unchanged. The initializer uses Add, so
    /// a caller key spelled exactly "Accept" throws ArgumentException, while a key that differs
    /// only in casing is kept alongside the new entry.
    /// </summary>
    private static IReadOnlyDictionary<String, String> AddAcceptHeader(
        IReadOnlyDictionary<String, String> requestHeaders,
        MediaTypeConfiguration mediaType)
        => new Dictionary<String, String>(requestHeaders) { { "Accept", mediaType.AcceptHeader.ToString() } };

}
