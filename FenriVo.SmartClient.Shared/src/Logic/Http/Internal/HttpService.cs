/*
 * Sends HTTP requests through one HttpClient whose handler uses the system proxy, asks the
 * injected provider for proxy credentials on each request, and passes certificate checks to the
 * process-wide ServicePointManager callback. The public Head, Get, Post and Put methods validate
 * their arguments and fail fast on cancellation, then funnel into SendAsync. SendAsync copies the
 * headers onto the request and enforces a per-call timeout through a linked token. Disposing the
 * service disposes the client.
 */
using System.Net;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

/// <summary>
/// Callers get the raw HttpResponseMessage; status codes are not checked here, so non-success
/// responses are returned rather than thrown.
/// </summary>
internal sealed class HttpService : ManagedResource, IHttpService
{
    /// <summary>
    /// Created once in the constructor and reused for every request until DisposeManaged runs.
    /// </summary>
    private readonly HttpClient client;

    public HttpService(IProxyCredentialProvider proxyCredentialProvider)
    {
        proxyCredentialProvider.ThrowIfNull(nameof(proxyCredentialProvider));

        RequestHandler requestHandler = new(proxyCredentialProvider);

        // With this single-argument constructor the client owns the handler and disposes it
        // together with itself.
        this.client = new(requestHandler)
        {
            // set infinite timeout and pass cancellation tokens to SendAsync
            Timeout = Timeout.InfiniteTimeSpan,
        };
    }

    /// <summary>
    /// Gets HTTP header.
    /// </summary>
    public Task<HttpResponseMessage> HeadAsync(
        Uri uri,
        IReadOnlyDictionary<String, String> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        uri.ThrowIfNull(nameof(uri));
        requestHeaders.ThrowIfNull(nameof(requestHeaders));

        // An already-cancelled token throws OperationCanceledException here, before any request
        // object is created.
        cancellationToken.ThrowIfCancellationRequested();

        // HEAD carries no body, hence the null content.
        return this.SendAsync(HttpMethod.Head, uri, null, requestHeaders, timeout, cancellationToken);
    }

    /// <summary>
    /// Makes an HTTP GET request with request headers.
    /// </summary>
    public Task<HttpResponseMessage> GetAsync(
        Uri uri,
        IReadOnlyDictionary<String, String> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        uri.ThrowIfNull(nameof(uri));
        requestHeaders.ThrowIfNull(nameof(requestHeaders));

        cancellationToken.ThrowIfCancellationRequested();

        return this.SendAsync(HttpMethod.Get, uri, null, requestHeaders, timeout, cancellationToken);
    }

    /// <summary>
    /// Makes an HTTP POST request with request headers.
    /// </summary>
    public Task<HttpResponseMessage> PostAsync(
        Uri uri,
        HttpContent content,
        IReadOnlyDictionary<String, String> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        uri.ThrowIfNull(nameof(uri));
        content.ThrowIfNull(nameof(content));
        requestHeaders.ThrowIfNull(nameof(requestHeaders));

        cancellationToken.ThrowIfCancellationRequested();

        return this.SendAsync(HttpMethod.Post, uri, content, requestHeaders, timeout, cancellationToken);
    }

    /// <summary>
    /// Makes an HTTP PUT request with request headers.
    /// </summary>
    public Task<HttpResponseMessage> PutAsync(
        Uri uri,
        HttpContent content,
        IReadOnlyDictionary<String, String> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        uri.ThrowIfNull(nameof(uri));
        content.ThrowIfNull(nameof(content));
        requestHeaders.ThrowIfNull(nameof(requestHeaders));

        cancellationToken.ThrowIfCancellationRequested();

        return this.SendAsync(HttpMethod.Put, uri, content, requestHeaders, timeout, cancellationToken);
    }

    /// <summary>
    /// Clean up resource.
    /// </summary>
    protected override void DisposeManaged()
    {
        this.client.Dispose();
    }

    /// <summary>
    /// Send http request.
    /// </summary>
    /// <param name="method">http method.</param>
    /// <param name="uri">uri.</param>
    /// <param name="content">Content.</param>
    /// <param name="requestHeaders">Header of http request message.</param>
    /// <param name="timeout">Time out.</param>
    /// <param name="cancellationToken">Token.</param>
    /// <returns>Http response.</returns>
    private async Task<HttpResponseMessage> SendAsync(
        HttpMethod method,
        Uri uri,
        HttpContent? content,
        IReadOnlyDictionary<String, String> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        HttpRequestMessage requestMessage = new(method, uri);

        if (content != null)
        {
            requestMessage.Content = content;
        }

        // These headers go on the request's own header collection, which rejects content headers
        // such as Content-Type with InvalidOperationException, so those must be set on the
        // content, for example with HttpContentExtension.AddHeader.
        foreach (KeyValuePair<String, String> keyValuePair in requestHeaders)
        {
            requestMessage.Headers.Add(keyValuePair.Key, keyValuePair.Value);
        }

        using CancellationTokenSource timeoutCancellation = new(timeout);
        using CancellationTokenSource linkedCancellation = CancellationTokenSource
            .CreateLinkedTokenSource(cancellationToken, timeoutCancellation.Token);

        // The timeout source starts counting when it is created, so the timeout covers the whole
        // SendAsync call, including buffering the response body under the default completion
        // option. A negative timeout other than Timeout.InfiniteTimeSpan makes that constructor
        // throw ArgumentOutOfRangeException. The linked token fires on whichever comes first, the
        // caller's token or the timeout.
        try
        {
            return await this.client.SendAsync(requestMessage, linkedCancellation.Token);
        }
        catch (OperationCanceledException ex)
        {
            // A fired timeout is reported as HttpRequestException so callers can tell it apart
            // from their own cancellation; if both fired, the timeout wins.
            if (timeoutCancellation.IsCancellationRequested)
            {
                throw new HttpRequestException("The HTTP request has timed out.", ex);
            }

            // Re-throw normal cancellation
            throw;
        }
    }

    /// <summary>
    /// Request handler.
    /// </summary>
    private sealed class RequestHandler : HttpClientHandler
    {
        /// <summary>
        /// Proxy credential provider.
        /// </summary>
        private readonly IProxyCredentialProvider proxyCredentialProvider;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="proxyCredentialProvider">Proxy Credential Provider.</param>
        public RequestHandler(IProxyCredentialProvider proxyCredentialProvider)
        {
            // Requests route through the operating system's proxy settings, and because Proxy is
            // always set here the null-forgiving access in SendAsync holds.
            this.Proxy = WebRequest.GetSystemWebProxy();
            this.proxyCredentialProvider = proxyCredentialProvider;
            // HttpClient no longer reads ServicePointManager, where StartupConfiguration sets the check.
            this.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) =>
                ServicePointManager.ServerCertificateValidationCallback?.Invoke(message, certificate, chain, errors) ?? errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Runs for every request the client sends, before the base handler opens the connection.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.ThrowIfNull(nameof(request));

            // GetProxy gives the proxy URI for this request's target; when there is one, the
            // provider is asked for credentials for it and the result is stored on the handler's
            // single proxy object before the send.
            Uri? proxyUri = this.Proxy!.GetProxy(request.RequestUri!);

            if (proxyUri != null)
            {
                this.Proxy.Credentials = this.proxyCredentialProvider.GetCredentials(proxyUri);
            }

            return base.SendAsync(request, cancellationToken);
        }

    }

}
