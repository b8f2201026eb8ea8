/*
 * Submits a print job to a printer by the zero-trust route in three server steps. A forward print
 * job request for the printer returns a job id and a blob write URL. The job's document is wrapped
 * in a CPCA envelope held in a temporary file and uploaded to that URL. A ready request then
 * reports Completed for the job id. If building or uploading the envelope throws, a ready request
 * reporting Failed is sent and the exception is rethrown.
 */
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;
using FenriVo.Utility.System;
using NLog;
using FenriVo.Utility.IO;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.ZeroTrustJobSubmission;

internal sealed class ZeroTrustJobSubmissionService : IZeroTrustJobSubmissionService
{
    private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
    private readonly ICpcaService cpcaService;
    private readonly IBlobStorageServer blobStorageServer;
    private readonly ILogger logger;

    public ZeroTrustJobSubmissionService(IUniflowOnlineAuthenticatedServer uniflowOnlineServer,
        ICpcaService cpcaService,
        IBlobStorageServer blobStorageServer,
        ILogger logger)
    {
        // Null dependencies fail here, at construction, rather than later inside a submission.
        uniflowOnlineServer.ThrowIfNull(nameof(uniflowOnlineServer));
        cpcaService.ThrowIfNull(nameof(cpcaService));
        blobStorageServer.ThrowIfNull(nameof(blobStorageServer));
        logger.ThrowIfNull(nameof(logger));
        this.uniflowOnlineServer = uniflowOnlineServer;
        this.cpcaService = cpcaService;
        this.blobStorageServer = blobStorageServer;
        this.logger = logger;
    }

    public async Task SubmitAsync(IJob job, IIppPrinter printer,
        CancellationToken cancellationToken)
    {
        job.ThrowIfNull(nameof(job));
        printer.ThrowIfNull(nameof(printer));
        // Request zero trust print job (print job without forward print job ready request)
        var zeroTrustPrintJob = await uniflowOnlineServer.SendUniversalOutputQueueForwardPrintJobRequestAsync(
            new UniversalOutputQueueForwardPrintJobRequest(printer.Id, false), cancellationToken);
        // The envelope's temporary file is disposed when this block exits, so it is released
        // before either ready request is sent. A failure in the first request happens before this
        // block, so no job id exists and no Failed report is made.
        try
        {
            // Create CPCA envelope
            using var cpcaEnvelope = await CreateCpcaEnvelopeAsync(job);
            // Upload CPCA envelope to storage
            await blobStorageServer.UploadZeroTrustPrintJobAsync(zeroTrustPrintJob.BlobWriteSasUrl,
                cpcaEnvelope.Info, cancellationToken);
        }
        catch
        {
            await uniflowOnlineServer.SendUniversalOutputQueueForwardPrintJobReadyRequestAsync(
                zeroTrustPrintJob.JobId,
                new UniversalOutputQueueForwardPrintJobReadyRequest(printer.Id,
                    SpoolFileUploadStatus.Failed), cancellationToken);
            // A bare throw rethrows the original exception, with its stack trace, after the Failed
            // report.
            throw;
        }

        // Send forward print job ready request
        await uniflowOnlineServer.SendUniversalOutputQueueForwardPrintJobReadyRequestAsync(zeroTrustPrintJob.JobId,
            new UniversalOutputQueueForwardPrintJobReadyRequest(printer.Id,
                SpoolFileUploadStatus.Completed),
            cancellationToken);
    }

    /// <summary>
    /// The caller owns the returned temporary file and must dispose it. The document stream is
    /// closed once the CPCA service returns.
    /// </summary>
    private async Task<TempFile> CreateCpcaEnvelopeAsync(IJob job)
    {
        var jobInformation = job.CreateCpcaJobInformation();
        await using var readStream = job.Document.File.OpenRead();
        return await cpcaService.CreateCpcaEnvelopeAsync(jobInformation, readStream);
    }
}
