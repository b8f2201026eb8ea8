/*
 * Uploads a local file to a blob storage URL with an HTTP PUT that streams the file as the request
 * body. Both methods open the file, wrap it in StreamContent and send it through the injected HTTP
 * service with the same static upload headers. The diagnostics upload uses a 10-second timeout,
 * and on a non-success status it logs and throws RemoteServerException carrying the response body.
 * The print-job upload first sends a HEAD request with the short timeout, then PUTs with no
 * timeout, and throws a dedicated exception on failure. The file stream and content are disposed
 * only after the response status has been checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using NLog;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Data.Remote.Model;

namespace FenriVo.SmartClient.Data.Remote.Implementation
{
    /// <summary>
    ///     Implementation of a client for the PSaaS blob storage.
    /// </summary>
    internal sealed class BlobStorageServer : IBlobStorageServer
    {
        /// <summary>
        /// Passed only to the print-job StreamContent, so that upload reads the file in 65536-byte
        /// chunks; the diagnostics upload keeps StreamContent's default buffer.
        /// </summary>
        private const int BufferSize = 65536; // 64 KiB (Receiving Window size of AzureStack, HW Output Gateway)
        /// <summary>
        /// Blob-type and API-version headers sent on every request of this class, including the
        /// HEAD probe; the dictionary is shared by all instances and exposed read-only.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> BlobUploadHeaders = new Dictionary<string, string>
        {
            ["x-ms-blob-type"] = "BlockBlob",
            ["x-ms-version"] = "2020-06-12"
        };
        /// <summary>
        /// Applies to the diagnostics PUT and the HEAD probe; the print-job PUT overrides it and
        /// relies on the cancellation token alone.
        /// </summary>
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

        private readonly IHttpService httpService;

        private readonly ILogger logger;

        public BlobStorageServer(IHttpService httpService, [NotNull] ILogger logger)
        {
            httpService.ThrowIfNull(nameof(httpService));
            logger.ThrowIfNull(nameof(logger));

            this.httpService = httpService;
            this.logger = logger;
        }

        public async Task UploadDiagnosticsFileAsync(Uri uploadUrl, FileInfo file, CancellationToken cancellationToken)
        {
            uploadUrl.ThrowIfNull(nameof(uploadUrl));
            file.ThrowIfNull(nameof(file));
            // Checked before the file is opened, so a cancelled call never touches the file
            // system.
            cancellationToken.ThrowIfCancellationRequested();

            using (var fileStream = file.OpenRead())
            using (var streamContent = new StreamContent(fileStream))
            {
                var response = await httpService.PutAsync(uploadUrl, streamContent, BlobUploadHeaders, DefaultTimeout, cancellationToken);

                if (!response.IsSuccessStatusCode)
                {
                    logger.Error($"Error during Upload: {response.StatusCode} {response.ReasonPhrase}");
                    // The body is read while the response is still available, so the exception
                    // carries the server's error text as well as the status.
                    throw new RemoteServerException(response, await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task UploadZeroTrustPrintJobAsync(Uri uploadUrl, FileInfo file, CancellationToken cancellationToken)
        {
            uploadUrl.ThrowIfNull(nameof(uploadUrl));
            file.ThrowIfNull(nameof(file));
            cancellationToken.ThrowIfCancellationRequested();

            using (var fileStream = file.OpenRead())
            using (var streamContent = new StreamContent(fileStream, BufferSize))
            {
                // The HEAD response is awaited but its status is not inspected; the PUT follows
                // unless this call throws.
                await httpService.HeadAsync(uploadUrl, BlobUploadHeaders, DefaultTimeout, cancellationToken);
                // Infinite timeout, so a large file is not cut off after 10 seconds; only the
                // cancellation token can stop it.
                var uploadResult = await httpService.PutAsync(uploadUrl, streamContent, BlobUploadHeaders, Timeout.InfiniteTimeSpan, cancellationToken);

                if (!uploadResult.IsSuccessStatusCode)
                {
                    throw new UniversalOutputQueuePrintJobBlobUploadException(uploadResult);
                }
            }
        }
    }
}
