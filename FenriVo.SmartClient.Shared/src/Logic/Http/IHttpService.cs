/*
 * A generic HTTP layer for HEAD, GET, POST and PUT. Every call takes an absolute URI, a header
 * dictionary and its own timeout, so no verb depends on shared defaults. Each call returns the
 * HttpResponseMessage itself rather than a parsed body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.Http;

public interface IHttpService
{
    Task<HttpResponseMessage> HeadAsync(
        Uri uri, 
        IReadOnlyDictionary<string, string> requestHeaders, 
        TimeSpan timeout,
        CancellationToken cancellationToken);

    Task<HttpResponseMessage> GetAsync(
        Uri uri,
        IReadOnlyDictionary<string, string> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken);

    /// <summary>
    /// Only POST and PUT carry HttpContent. HEAD and GET send headers only.
    /// </summary>
    Task<HttpResponseMessage> PostAsync(
        Uri uri,
        HttpContent content,
        IReadOnlyDictionary<string, string> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken);
        
    Task<HttpResponseMessage> PutAsync(
        Uri uri,
        HttpContent content,
        IReadOnlyDictionary<string, string> requestHeaders,
        TimeSpan timeout,
        CancellationToken cancellationToken);
}
