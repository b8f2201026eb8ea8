/*
 * Sends HEAD, GET, POST and PUT requests through one long-lived HttpClient and returns the raw
 * response. The public methods check their arguments and then share SendAsync. SendAsync copies
 * the caller's headers onto the request and enforces a per-call timeout by linking it with the
 * caller's token. Before every send, the client's handler resolves the system proxy and asks the
 * credential provider for that proxy's credentials. Disposing the service disposes the client.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using FenriVo.Utility.System;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Infrastructure.System;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    internal sealed class HttpService : ManagedResource, IHttpService
    {
        private readonly HttpClient client;

        public HttpService(IProxyCredentialProvider proxyCredentialProvider)
        {
            proxyCredentialProvider.ThrowIfNull(nameof(proxyCredentialProvider));

            // The client-wide timeout is switched off so that the per-call timeout in SendAsync is
            // the only limit. A finite client timeout would cap every call whatever value is
            // passed in.
            client = new HttpClient(new RequestHandler(proxyCredentialProvider)) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }

        public Task<HttpResponseMessage> HeadAsync(
            Uri uri,
            IReadOnlyDictionary<string, string> headers,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            uri.ThrowIfNull(nameof(uri));
            headers.ThrowIfNull(nameof(headers));
            // Cancellation is checked before any request object exists, so a token that is already
            // cancelled throws without touching the network.
            cancellationToken.ThrowIfCancellationRequested();

            return SendAsync(HttpMethod.Head, uri, null, headers, timeout, cancellationToken);
        }

        public Task<HttpResponseMessage> GetAsync(
            Uri uri,
            IReadOnlyDictionary<string, string> headers,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            uri.ThrowIfNull(nameof(uri));
            headers.ThrowIfNull(nameof(headers));
            cancellationToken.ThrowIfCancellationRequested();

            return SendAsync(HttpMethod.Get, uri, null, headers, timeout, cancellationToken);
        }

        public Task<HttpResponseMessage> PostAsync(
            Uri uri,
            HttpContent content,
            IReadOnlyDictionary<string, string> headers,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            uri.ThrowIfNull(nameof(uri));
            content.ThrowIfNull(nameof(content));
            headers.ThrowIfNull(nameof(headers));
            cancellationToken.ThrowIfCancellationRequested();

            return SendAsync(HttpMethod.Post, uri, content, headers, timeout, cancellationToken);
        }

        public Task<HttpResponseMessage> PutAsync(
            Uri uri,
            HttpContent content,
            IReadOnlyDictionary<string, string> headers,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            uri.ThrowIfNull(nameof(uri));
            content.ThrowIfNull(nameof(content));
            headers.ThrowIfNull(nameof(headers));
            cancellationToken.ThrowIfCancellationRequested();

            return SendAsync(HttpMethod.Put, uri, content, headers, timeout, cancellationToken);
        }

        /// <summary>
        /// Disposing the HttpClient also disposes the RequestHandler it was created with.
        /// </summary>
        protected override void DisposeManaged()
        {
            client.Dispose();
        }

        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri uri, HttpContent content, IReadOnlyDictionary<string, string> headers, TimeSpan timeout, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var request = new HttpRequestMessage(method, uri);
            if (content != null)
            {
                request.Content = content;
            }

            // Headers that belong to content, such as Content-Type, make Add throw
            // InvalidOperationException here, and an invalid header value also throws.
            foreach (var header in headers)
            {
                request.Headers.Add(header.Key, header.Value);
            }

            // Either source firing cancels the send, so an elapsed timeout surfaces as a
            // cancellation exception, just like a caller cancel. Both sources are disposed after
            // the awaited send completes. A negative timeout other than Timeout.InfiniteTimeSpan
            // makes the constructor throw.
            using (var timeoutCancellationTokenSource = new CancellationTokenSource(timeout))
            using (var combinedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCancellationTokenSource.Token))
            {
                // The response comes back undisposed, so the caller owns it and its content.
                return await client.SendAsync(request, combinedCancellationTokenSource.Token).ConfigureAwait(false);
            }
        }

        [UsedImplicitly]
        private sealed class RequestHandler : HttpClientHandler
        {
            private readonly IProxyCredentialProvider proxyCredentialProvider;

            public RequestHandler(IProxyCredentialProvider proxyCredentialProvider)
            {
                // The proxy has to be set in the constructor because HttpClientHandler rejects
                // property changes once it has sent a request. Later code changes only the proxy
                // object's Credentials.
                Proxy = System.Net.WebRequest.GetSystemWebProxy();
                this.proxyCredentialProvider = proxyCredentialProvider;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.ThrowIfNull(nameof(request));

                // Credentials are looked up for each request because the proxy chosen can differ
                // from one destination URI to another.
                var uri = Proxy.GetProxy(request.RequestUri);
                Proxy.Credentials = proxyCredentialProvider.GetCredentials(uri);

                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
