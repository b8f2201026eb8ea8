/*
 * Configures and sends one HTTP request to a fixed URI and maps the reply to TResponse. The fluent
 * methods store authorization and cancellation on the instance, then one send method runs the
 * request through PerformAsync. On each pass PerformAsync makes a new HttpClient whose
 * RequestHandler adds the client type, bearer token and Accept headers and sets the system proxy
 * with credentials. If a token was configured and the first reply is 401, the request is tried
 * exactly once more. Any other failure becomes a RemoteServerException with the raw body and,
 * where parsing works, an Error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Data.Remote.Model;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.Utility;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Net.Http;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    internal sealed class RequestBuilder<TResponse> : IRequestBuilder<TResponse>
    {
        public Uri Uri { get; }

        private readonly string clientType;
        private readonly MediaTypeConfiguration mediaTypeConfiguration;
        private readonly IProxyCredentialProvider proxyCredentialProvider;

        /// <summary>
        /// At most one of these two fields is set, because each WithAuthorization overload clears
        /// the other.
        /// </summary>
        private string accessTokenString;
        private IAccessTokenSource accessTokenSource;
        /// <summary>
        /// Stays at the default non-cancelling token unless CanBeCanceled sets one before a send
        /// method runs.
        /// </summary>
        private CancellationToken cancellationToken;

        public RequestBuilder(Uri uri, MediaTypeConfiguration mediaTypeConfiguration, IProxyCredentialProvider proxyCredentialProvider, string clientType)
        {
            Uri = uri;
            this.mediaTypeConfiguration = mediaTypeConfiguration;
            this.proxyCredentialProvider = proxyCredentialProvider;
            this.clientType = clientType;
        }

        public IRequestBuilder<TResponse> WithAuthorization(string accessTokenString)
        {
            Contract.Requires<ArgumentNullException>(accessTokenString != null);

            this.accessTokenString = accessTokenString;
            this.accessTokenSource = null;
            return this;
        }

        public IRequestBuilder<TResponse> WithAuthorization(IAccessTokenSource accessTokenSource)
        {
            Contract.Requires<ArgumentNullException>(accessTokenSource != null);

            this.accessTokenString = null;
            this.accessTokenSource = accessTokenSource;
            return this;
        }

        public IRequestBuilder<TResponse> CanBeCanceled(CancellationToken cancellationToken)
        {
            this.cancellationToken = cancellationToken;
            return this;
        }

        public Task<TResponse> GetAsync()
        {
            return PerformAsync(client => client.GetAsync(Uri, cancellationToken));
        }

        public Task<TResponse> PostFormAsync(FormDataCollection formData)
        {
            // The configuration's request formatter writes formData; in the form configurations
            // that is FormDataCollectionFormatter.
            return PerformAsync(client => client.PostAsync(Uri, formData, mediaTypeConfiguration.RequestFormatter, cancellationToken));
        }

        public async Task<TResponse> PostMultipartFormAsync(Dictionary<string, HttpContent> parts)
        {
            // The boundary ends in the current tick count, for example
            // Upload----638412345678901234.
            var form = new MultipartFormDataContent("Upload----" + DateTime.Now.Ticks);
            foreach (var part in parts)
            {
                // Each part is added with its dictionary key as the field name and the same file
                // name, fn.
                form.Add(part.Value, part.Key, "fn");
            }
            // The form is buffered once so that each try sends a fresh content with the same bytes.
            byte[] body = await form.ReadAsByteArrayAsync();
            var contentType = form.Headers.ContentType;
            // Disposing the form also disposes the part contents passed in. Only the buffered
            // bytes and the content type, which carries the boundary, are used afterwards.
            form.Dispose();
            return await PerformAsync(client =>
            {
                var content = new ByteArrayContent(body);
                content.Headers.ContentType = contentType;
                return client.PostAsync(Uri, content);
            });
        }

        public Task<TResponse> PostAsync<TRequest>(TRequest request)
        {
            return PerformAsync(client => client.PostAsync(Uri, request, mediaTypeConfiguration.RequestFormatter, cancellationToken));
        }

        private async Task<TResponse> PerformAsync(Func<HttpClient, Task<HttpResponseMessage>> sendAsync)
        {
            bool isFirstTry = true;
            while (true)
            {
                // The token source is asked again on every pass, so after InvalidateAccessToken
                // the retry can get a fresh token.
                var token = accessTokenSource != null ? await accessTokenSource.GetAccessTokenAsync(cancellationToken) : accessTokenString;
                // A new client and handler are made on each pass so the handler carries that
                // pass's token. Both are disposed when the pass ends.
                using (var client = new HttpClient(new RequestHandler(clientType, token, mediaTypeConfiguration.AcceptHeader, Uri, proxyCredentialProvider)))
                {
                    HttpResponseMessage response = await sendAsync(client);
                    if (response.IsSuccessStatusCode)
                    {
                        // Only the configuration's response formatter is offered for parsing the
                        // body.
                        return await response.Content.ReadAsAsync<TResponse>(new[] { mediaTypeConfiguration.ResponseFormatter }, cancellationToken);
                    }
                    else
                    {
                        // Retry once if there was an access token invalid response
                        if (isFirstTry && (accessTokenString != null || accessTokenSource != null) && response.StatusCode.Equals(HttpStatusCode.Unauthorized))
                        {
                            // Only a token source can be refreshed; a fixed token string is sent
                            // again unchanged. The loop then repeats with isFirstTry false, so a
                            // second 401 ends up in the error branch.
                            accessTokenSource?.InvalidateAccessToken();
                        }
                        else
                        {
                            // The body is read once as text so it can both be kept raw in the
                            // exception and be parsed.
                            string rawError = await response.Content.ReadAsStringAsync();
                            try
                            {
                                var stream = new MemoryStream(Encoding.UTF8.GetBytes(rawError));
                                // The formatter may fail to produce an Error; for instance,
                                // PlainTextFormatter returns a string and the cast fails. That
                                // exception is caught below and wrapped together with the raw
                                // body.
                                Error error = (Error)await mediaTypeConfiguration.ResponseFormatter.ReadFromStreamAsync(typeof(Error), stream, response.Content, null, cancellationToken);
                                throw new RemoteServerException(response, rawError, error);
                            }
                            catch (RemoteServerException)
                            {
                                // Rethrows the exception built above so the general catch does not
                                // wrap it a second time.
                                throw;
                            }
                            catch (Exception ex)
                            {
                                throw new RemoteServerException(response, rawError, ex);
                            }
                        }
                    }
                }
                isFirstTry = false;
            }
        }

        /// <summary>
        /// Adds the request headers on each send and sets the system web proxy, with credentials
        /// the provider gives for the proxy chosen for the target URI.
        /// </summary>
        private sealed class RequestHandler : HttpClientHandler
        {
            private readonly string clientType;
            private readonly string accessToken;
            private readonly MediaTypeHeaderValue acceptHeader;

            public RequestHandler(string clientType, string accessToken, MediaTypeHeaderValue acceptHeader, Uri uri, IProxyCredentialProvider proxyCredentialProvider)
            {
                this.clientType = clientType;
                this.accessToken = accessToken;
                this.acceptHeader = acceptHeader;
                var proxy = WebRequest.GetSystemWebProxy();
                proxy.Credentials = proxyCredentialProvider.GetCredentials(proxy.GetProxy(uri));
                Proxy = proxy;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (clientType != null)
                {
                    request.Headers.Add("X-ClientType", clientType);
                }
                // Headers are only added for values that are set; a null token sends no
                // Authorization header.
                if (accessToken != null)
                {
                    request.Headers.Add("Authorization", Authorization.Bearer(accessToken));
                }
                if (acceptHeader != null)
                {
                    request.Headers.Add("Accept", acceptHeader.ToString());
                }
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
