/*
 * Adds HEAD requests and a timeout wrapper to HttpClient. WithTimeoutAsync builds a token that
 * cancels after the given time, or earlier when an optional outer token cancels, and hands it to
 * the caller's request function.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    public static class HttpClientExtension
    {
        public static async Task<HttpResponseMessage> HeadAsync(this HttpClient httpClient, Uri requestUri, CancellationToken token)
        {    
            // AbsoluteUri throws for a relative URI, so requestUri must be absolute.
            return await httpClient.SendAsync(new HttpRequestMessage(HttpMethod.Head, requestUri.AbsoluteUri), token);
        }

        public static Task<TResult> WithTimeoutAsync<TResult>(this HttpClient httpClient, TimeSpan timeout, Func<HttpClient, CancellationToken, Task<TResult>> func, CancellationToken? externalToken = null)
        {
            var source = new CancellationTokenSource();
            source.CancelAfter(timeout);
            if (externalToken != null)
            {
                var token = (CancellationToken)externalToken;
                // An outer token that is already cancelled throws here, before the request
                // function is called.
                token.ThrowIfCancellationRequested();
                // Linking the outer token to the timeout source means cancelling either one
                // cancels the request.
                token.Register(() => source.Cancel());
            }
            return func(httpClient, source.Token);
        }
    }
}
