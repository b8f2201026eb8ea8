namespace FenriVo.SmartClient.Data.Remote.Abstraction
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Specifies HTTP requests
    /// </summary>
    public interface IHttpService
    {
        /// <summary>
        /// Asynchronously performs an HTTP HEAD request with given extra headers and optional content; request will timeout after given amount of time
        /// </summary>
        Task<HttpResponseMessage> HeadAsync(Uri uri, IReadOnlyDictionary<string, string> headers, TimeSpan timeout, CancellationToken cancellationToken);

        /// <summary>
        /// Asynchronously performs an HTTP GET request with given extra headers and optional content; request will timeout after given amount of time
        /// </summary>
        Task<HttpResponseMessage> GetAsync(Uri uri, IReadOnlyDictionary<string, string> headers, TimeSpan timeout, CancellationToken cancellationToken);

        /// <summary>
        /// Asynchronously performs an HTTP POST request with given extra headers and optional content; request will timeout after given amount of time
        /// </summary>
        Task<HttpResponseMessage> PostAsync(Uri uri, HttpContent content, IReadOnlyDictionary<string, string> headers, TimeSpan timeout, CancellationToken cancellationToken);

        /// <summary>
        /// Asynchronously performs an HTTP PUT request with given extra headers and optional content; request will timeout after given amount of time
        /// </summary>
        Task<HttpResponseMessage> PutAsync(Uri uri, HttpContent content, IReadOnlyDictionary<string, string> headers, TimeSpan timeout, CancellationToken cancellationToken);
    }
}
