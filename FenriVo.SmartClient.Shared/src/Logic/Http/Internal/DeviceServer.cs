/*
 * Talks to a print device in two ways. The first is IPP over HTTP: an IppRequest is encoded,
 * posted through the shared IHttpService with a caller-chosen timeout, and the reply is decoded
 * into an IppResponse. The second is a raw TCP send that streams an envelope file to the host and
 * port of a URI, with a fixed ten-second wait for the connect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Codec;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;
using System.Net.Http;
using FenriVo.Utility.IO;

internal sealed class DeviceServer : IDeviceServer
{
    /// <summary>
    /// No extra request headers are added to IPP posts; the content type is set on the body itself.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> DefaultHeaders = new Dictionary<string, string>();
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    private readonly NLog.ILogger logger;
    private readonly IHttpService httpService;

    public DeviceServer(IHttpService httpService, NLog.ILogger logger)
    {
        httpService.ThrowIfNull(nameof(httpService));
        logger.ThrowIfNull(nameof(logger));

        this.httpService = httpService;
        this.logger = logger;
    }

    public async Task<IppResponse> SendIppRequestAsync(Uri uploadUri, IppRequest request, TimeSpan timeout, CancellationToken cancellationToken)
    {
        uploadUri.ThrowIfNull(nameof(uploadUri));
        request.ThrowIfNull(nameof(request));
        cancellationToken.ThrowIfCancellationRequested();

        var stream = new MemoryStream();
        await new IppEncoder(stream).EncodeRequestAsync(request);
        // The stream is rewound after encoding; otherwise StreamContent would start reading at the
        // end and post an empty body.
        stream.Seek(0, SeekOrigin.Begin);

        // application/ipp is the media type that IPP over HTTP uses for request and response
        // bodies.
        var content = new StreamContent(stream)
        {
            Headers =
            {
                { "Content-Type", "application/ipp" },
            },
        };
        HttpResponseMessage response = await httpService.PostAsync(uploadUri, content, DefaultHeaders, timeout, cancellationToken);
        // A non-success HTTP status becomes a RemoteServerException that carries the response body
        // text.
        if (!response.IsSuccessStatusCode)
        {
            string errorMessage = await response.Content.ReadAsStringAsync(cancellationToken);
            throw new RemoteServerException(response, errorMessage);
        }

        // The response stream is disposed once decoding finishes.
        await using Stream responseStream = await response.Content.ReadAsStreamAsync(cancellationToken);
        return await new IppDecoder(responseStream, null).DecodeResponseAsync();
    }

    /// <summary>
    /// Streams the envelope file over a raw TCP connection to the host and port of the URI. A
    /// SocketException is logged and rethrown. Any other exception is logged and rethrown as
    /// SocketException with error code -1.
    /// </summary>
    public async Task SendMailboxRequestAsync(Uri uploadUri, TempFile cpcaEnvelope, CancellationToken cancellationToken)
    {
        uploadUri.ThrowIfNull(nameof(uploadUri));
        cpcaEnvelope.ThrowIfNull(nameof(cpcaEnvelope));
        try
        {
            var sock = new Socket(SocketType.Stream, ProtocolType.Tcp);
            ValueTask connectTask = sock.ConnectAsync(uploadUri.Host, uploadUri.Port, cancellationToken);
            // Blocks the calling thread for up to DefaultTimeout while the connect runs; the
            // result of WaitAny is not checked before sending.
            Task.WaitAny(new []{connectTask.AsTask()}, DefaultTimeout);
            // SendFileAsync sends the file by path; nothing is read back from the device before
            // the socket is shut down and closed.
            await sock.SendFileAsync(cpcaEnvelope.FullName, cancellationToken);
            sock.Shutdown(SocketShutdown.Both);
            sock.Close();
        }
        catch (SocketException s)
        {
            logger.Error(s, "Could not send request to mailbox, socket exception "+s.Message+".");
            throw;
        }
        catch (Exception e)
        {
            logger.Error(e, "Could not send request to mailbox, exception "+e.Message+".");
            throw new SocketException(-1, e.Message);
        }
    }
}
