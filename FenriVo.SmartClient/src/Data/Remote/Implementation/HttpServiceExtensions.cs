/*
 * Typed request helpers built on IHttpService. Each helper adds an Accept header from the media
 * type configuration, sends the request, and turns the response into either a typed result or a
 * RemoteServerException. Request bodies are serialized with the configuration's request formatter,
 * and successful responses are read with its response formatter alone. PostFormAsync reuses
 * PostAsync, so form data goes through that same request formatter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Data.Remote.Model;
using FenriVo.SmartClient.Infrastructure.System;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    internal static class HttpServiceExtensions
    {
        public static async Task<TResponse> GetAsync<TResponse>(
            this IHttpService service,
            Uri requestUri,
            MediaTypeConfiguration mediaType,
            IReadOnlyDictionary<string, string> headers,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            service.ThrowIfNull(nameof(service));
            requestUri.ThrowIfNull(nameof(requestUri));
            headers.ThrowIfNull(nameof(headers));
            cancellationToken.ThrowIfCancellationRequested();

            // A transport failure or timeout from the service propagates unchanged; only HTTP
            // error statuses become RemoteServerException.
            var response = await service.GetAsync(requestUri, AddAcceptHeader(headers, mediaType), timeout, cancellationToken);
            return await ParseResponseAsync<TResponse>(response, mediaType, cancellationToken);
        }

        public static async Task<TResponse> PostAsync<TRequest, TResponse>(
            this IHttpService service,
            Uri requestUri,
            TRequest value,
            MediaTypeConfiguration mediaType,
            IReadOnlyDictionary<string, string> headers,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            service.ThrowIfNull(nameof(service));
            requestUri.ThrowIfNull(nameof(requestUri));
            headers.ThrowIfNull(nameof(headers));
            cancellationToken.ThrowIfCancellationRequested();

            // The value is not checked for null here; ObjectContent hands it to the request
            // formatter as it is.
            var content = new ObjectContent<TRequest>(value, mediaType.RequestFormatter);
            var response = await service.PostAsync(requestUri, content, AddAcceptHeader(headers, mediaType), timeout, cancellationToken);
            return await ParseResponseAsync<TResponse>(response, mediaType, cancellationToken);
        }

        public static async Task<TResponse> PostFormAsync<TResponse>(
            this IHttpService service,
            Uri requestUri,
            FormDataCollection formData,
            MediaTypeConfiguration mediaType,
            IReadOnlyDictionary<string, string> headers,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            service.ThrowIfNull(nameof(service));
            requestUri.ThrowIfNull(nameof(requestUri));
            formData.ThrowIfNull(nameof(formData));
            headers.ThrowIfNull(nameof(headers));
            cancellationToken.ThrowIfCancellationRequested();

            // PostAsync adds the Accept header itself, so it is not added here a second time.
            return await service.PostAsync<FormDataCollection, TResponse>(requestUri, formData, mediaType, headers, timeout, cancellationToken);
        }

        public static async Task<TResponse> PostMultipartFormAsync<TResponse>(
            this IHttpService service,
            Uri requestUri,
            Dictionary<string, HttpContent> parts,
            MediaTypeConfiguration mediaType,
            IReadOnlyDictionary<string, string> headers,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            service.ThrowIfNull(nameof(service));
            requestUri.ThrowIfNull(nameof(requestUri));
            parts.ThrowIfNull(nameof(parts));
            headers.ThrowIfNull(nameof(headers));
            cancellationToken.ThrowIfCancellationRequested();

            var content = new MultipartFormDataContent();
            foreach (var part in parts)
            {
                // Every part is sent with its dictionary key as the field name and the fixed file
                // name fn, so each part's Content-Disposition carries a file name.
                content.Add(part.Value, part.Key, "fn");
            }

            var response = await service.PostAsync(requestUri, content, AddAcceptHeader(headers, mediaType), timeout, cancellationToken);
            return await ParseResponseAsync<TResponse>(response, mediaType, cancellationToken);
        }

        private static async Task<TResponse> ParseResponseAsync<TResponse>(HttpResponseMessage response, MediaTypeConfiguration mediaType, CancellationToken cancellationToken)
        {
            // Any 2xx status counts as success. The body is then read with the response formatter
            // only, so a body in some other format fails rather than being handled by a different
            // formatter.
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<TResponse>(new[] { mediaType.ResponseFormatter }, cancellationToken);
            }

            // The body is read as text first so that it can be kept in the exception even when it
            // cannot be parsed as an Error.
            var rawError = await response.Content.ReadAsStringAsync();
            // Every path out of this block throws. A parsed Error produces a RemoteServerException
            // holding it, and the exception filter lets that one through. Any parse failure
            // instead becomes a RemoteServerException that carries the raw body and the failure.
            try
            {
                // The text is re-encoded as UTF-8 and parsed from a fresh stream because the
                // content has already been consumed as a string.
                var inputStream = new MemoryStream(Encoding.UTF8.GetBytes(rawError));
                var error = (Error) await mediaType.ResponseFormatter
                    .ReadFromStreamAsync(typeof(Error), inputStream, response.Content, null, cancellationToken);
                throw new RemoteServerException(response, rawError, error);
            }
            catch (Exception exception) when (!(exception is RemoteServerException))
            {
                throw new RemoteServerException(response, rawError, exception);
            }
        }

        private static IReadOnlyDictionary<string, string> AddAcceptHeader(IReadOnlyDictionary<string, string> headers, MediaTypeConfiguration mediaType)
        {
            // The caller's dictionary is copied, not changed. If it already has a key spelled
            // exactly Accept, Add throws ArgumentException. For example, the default client-type
            // header plus Accept gives a dictionary of two entries.
            var updatedHeaders = headers.ToDictionary(header => header.Key, header => header.Value);
            updatedHeaders.Add("Accept", mediaType.AcceptHeader.ToString());

            return updatedHeaders;
        }
    }
}
