/*
 * Sends one IPP request over HTTP and returns the decoded IPP response. The request is encoded
 * into an in-memory stream, rewound and POSTed as the body with no extra headers and a 10-second
 * timeout. A non-success status throws RemoteServerException with the body text. Otherwise the
 * reply body is decoded as an IPP response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Data.Remote.Model;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.Ipp.Codec.Codec;
using FenriVo.Ipp.Codec;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    /// <summary>
    ///     Communication with a uniFLOW server (i.e. HWOD in Azure).
    /// </summary>
    internal sealed class DeviceServer : IDeviceServer
    {
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Empty header set, so only what the HTTP service adds itself is sent.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> DefaultHeaders = new Dictionary<string, string>();
        private readonly IHttpService httpService;

        public DeviceServer(IHttpService httpService)
        {
            httpService.ThrowIfNull(nameof(httpService));

            this.httpService = httpService;
        }

        public async Task<IppResponse> SendIppRequestAsync(Uri uploadUri, IppRequest request, CancellationToken cancellationToken)
        {
            uploadUri.ThrowIfNull(nameof(uploadUri));
            request.ThrowIfNull(nameof(request));
            cancellationToken.ThrowIfCancellationRequested();

            var stream = new MemoryStream();
            var encoder = new IppEncoder(stream);
            await encoder.EncodeRequestAsync(request);
            // The encoder leaves the position at the end of the written data; StreamContent sends
            // from the current position, so without rewinding the body would be empty.
            stream.Seek(0, SeekOrigin.Begin);

            var response = await httpService.PostAsync(
                uploadUri,
                new StreamContent(stream),
                DefaultHeaders,
                DefaultTimeout,
                cancellationToken
            );

            if (!response.IsSuccessStatusCode)
            {
                // Thrown before any decoding, so a non-IPP error body never reaches the decoder.
                throw new RemoteServerException(response, await response.Content.ReadAsStringAsync());
            }

            // The response stream is disposed once decoding has finished.
            using (var responseStream = await response.Content.ReadAsStreamAsync())
            {
                var decoder = new IppDecoder(responseStream);
                return await decoder.DecodeResponseAsync();
            }
        }
    }
}
