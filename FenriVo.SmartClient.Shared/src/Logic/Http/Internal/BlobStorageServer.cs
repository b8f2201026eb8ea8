/*
 * Uploads local files to blob storage URLs with HTTP PUT, streaming each file from disk. The two
 * print-job uploads first send a HEAD with the blob headers and then a PUT with no timeout. The
 * diagnostics upload sends only a PUT with a ten-second timeout. The methods differ in how failure
 * reaches the caller: PrintJobSubmissionFailedException, RemoteServerException with the response
 * body, or UniversalOutputQueuePrintJobBlobUploadException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

internal sealed class BlobStorageServer : IBlobStorageServer
{
    /// <summary>
    /// Blob service headers giving the blob type and storage API version, sent on the HEAD requests
    /// and on the diagnostics and zero-trust PUTs.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> BlobUploadHeaders = new Dictionary<string, string>
    {
        { "x-ms-blob-type", "BlockBlob" },
        { "x-ms-version", "2020-06-12" },
    };
    /// <summary>
    /// Read buffer size for the zero-trust upload stream: 65536 bytes, or 64 KiB.
    /// </summary>
    private const int BufferSize = 65536;
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    private readonly IHttpService httpService;
    private readonly NLog.ILogger logger;

    public BlobStorageServer(IHttpService httpService, NLog.ILogger logger)
    {
        httpService.ThrowIfNull(nameof(httpService));
        logger.ThrowIfNull(nameof(logger));

        this.httpService = httpService;
        this.logger = logger;
    }

    public async Task UploadPublicPrintJobAsync(Uri uploadUrl, IReadOnlyDictionary<string, string> headers, FileInfo file, CancellationToken cancellationToken)
    {
        uploadUrl.ThrowIfNull(nameof(uploadUrl));
        headers.ThrowIfNull(nameof(headers));
        file.ThrowIfNull(nameof(file));
        cancellationToken.ThrowIfCancellationRequested();

        try
        {
            // The file stream and its content are disposed when the try block ends, after the PUT
            // response has arrived.
            await using FileStream stream = file.OpenRead();
            using var content = new StreamContent(stream);
            // The HEAD response is not inspected; only an exception thrown by it stops the upload.
            await httpService.HeadAsync(uploadUrl, BlobUploadHeaders, DefaultTimeout, cancellationToken);
            // This PUT sends the caller's headers instead of BlobUploadHeaders and uses an
            // infinite timeout, so a large job is bounded only by the cancellation token.
            HttpResponseMessage response = await httpService.PutAsync(uploadUrl, content, headers, Timeout.InfiniteTimeSpan, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                logger.Error($"Error during Upload: {response.StatusCode} {response.ReasonPhrase}");
                throw new PrintJobSubmissionFailedException();
            }
        }
        catch (RemoteServerException)
        {
            // A RemoteServerException or HttpRequestException from either call becomes the same
            // PrintJobSubmissionFailedException, so callers see one exception type for server and
            // transport failures.
            throw new PrintJobSubmissionFailedException();
        }
        catch (HttpRequestException)
        {
            throw new PrintJobSubmissionFailedException();
        }
    }

    public async Task UploadDiagnosticsFileAsync(Uri uploadUrl, FileInfo file, CancellationToken cancellationToken)
    {
        uploadUrl.ThrowIfNull(nameof(uploadUrl));
        file.ThrowIfNull(nameof(file));
        cancellationToken.ThrowIfCancellationRequested();

        await using FileStream stream = file.OpenRead();
        using var content = new StreamContent(stream);
        HttpResponseMessage response = await httpService.PutAsync(uploadUrl, content, BlobUploadHeaders, DefaultTimeout, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            logger.Error($"Error during Upload: {response.StatusCode} {response.ReasonPhrase}");
            // The response body is read and attached as RawError after the status and reason are
            // logged.
            string errorMessage = await response.Content.ReadAsStringAsync(cancellationToken);
            throw new RemoteServerException(response, errorMessage);
        }
    }

    public async Task UploadZeroTrustPrintJobAsync(Uri uploadUrl, FileInfo file, CancellationToken cancellationToken)
    {
        uploadUrl.ThrowIfNull(nameof(uploadUrl));
        file.ThrowIfNull(nameof(file));
        cancellationToken.ThrowIfCancellationRequested();

        await using FileStream fileStream = file.OpenRead();
        using var content = new StreamContent(fileStream, BufferSize);
        // Unlike the public upload, exceptions from HEAD or PUT propagate unchanged, and a
        // non-success PUT is wrapped together with its response.
        await httpService.HeadAsync(uploadUrl, BlobUploadHeaders, DefaultTimeout, cancellationToken);
        HttpResponseMessage response = await httpService.PutAsync(uploadUrl, content, BlobUploadHeaders, Timeout.InfiniteTimeSpan, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw new UniversalOutputQueuePrintJobBlobUploadException(response);
        }
    }
}
