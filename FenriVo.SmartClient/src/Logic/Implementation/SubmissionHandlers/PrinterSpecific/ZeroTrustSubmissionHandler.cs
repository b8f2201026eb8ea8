/*
 * Submits a print job to a printer through a server-side flow and turns any failure into a
 * DeviceSelectionState for the caller. SubmitAsync first asks the authenticated server to create a
 * forwarded print job for the printer, which answers with a job id and a blob write URL. It then
 * wraps the job document into a CPCA envelope in a temporary file, uploads that file to blob
 * storage, and reports Completed or Failed back to the server for that job id. The temporary file
 * is deleted whether or not the upload succeeds, and every remote call shares the cancellation
 * token given to the constructor.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Data.Remote.Model;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Immutable;
using FenriVo.Utility.IO;
using NLog;
using SmartClient.Shared.Logic.Implementation.Cpca;

namespace FenriVo.SmartClient.Logic.Implementation.SubmissionHandlers.PrinterSpecific
{
    internal sealed class ZeroTrustSubmissionHandler : IPrinterSpecificSubmissionHandler
    {
        private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
        private readonly IPeerAuthorizationService peerAuthorizationService;
        private readonly ICpcaService cpcaService;
        private readonly IBlobStorageServer blobStorageServer;
        /// <summary>
        /// Captured once at construction and passed to every server and storage call, so cancelling
        /// it aborts whichever step is running.
        /// </summary>
        private readonly CancellationToken cancellationToken;
        private readonly ILogger logger;

        public ZeroTrustSubmissionHandler(
            IUniflowOnlineAuthenticatedServer uniflowOnlineServer,
            IPeerAuthorizationService peerAuthorizationService,
            ICpcaService cpcaService,
            IBlobStorageServer blobStorageServer,
            CancellationToken cancellationToken,
            ILogger logger
        )
        {
            uniflowOnlineServer.ThrowIfNull(nameof(uniflowOnlineServer));
            peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));
            cpcaService.ThrowIfNull(nameof(cpcaService));
            blobStorageServer.ThrowIfNull(nameof(blobStorageServer));
            // Construction fails with OperationCanceledException if the token is already
            // cancelled, while the other arguments are only checked for null.
            cancellationToken.ThrowIfCancellationRequested();
            logger.ThrowIfNull(nameof(logger));

            this.uniflowOnlineServer = uniflowOnlineServer;
            this.peerAuthorizationService = peerAuthorizationService;
            this.cpcaService = cpcaService;
            this.blobStorageServer = blobStorageServer;
            this.cancellationToken = cancellationToken;
            this.logger = logger;
        }

        /// <summary>
        /// Returns null on success. Unexpected errors are reported as the printer being unreachable.
        /// </summary>
        public async Task<DeviceSelectionState?> SubmitAsync(IJob job, IIppPrinter printer)
        {
            job.ThrowIfNull(nameof(job));
            printer.ThrowIfNull(nameof(printer));


            try
            {
                // The server-side job has to exist first, because its response supplies the blob
                // URL for the upload and the job id that both status notifications refer to.
                var printjob = await CreateZeroTrustPrintjobAsync(printer, job);

                // Starts as null so the finally block skips deletion when envelope creation
                // throws, since CreateCpcaEnvelopeAsync removes its own temporary file in that
                // case.
                FileInfo cpcaFile = null;

                try
                {
                    cpcaFile = await CreateCpcaEnvelopeAsync(job);
                    await blobStorageServer.UploadZeroTrustPrintJobAsync(printjob.BlobWriteSasUrl, cpcaFile, cancellationToken);
                }
                catch
                {
                    // Reports the failed upload to the server before rethrowing, so the outer
                    // handlers still map the original exception; if this notification itself
                    // throws, that new exception is the one mapped instead.
                    await NotifyPrintJobFileUploadStatusAsync(printjob, printer, SpoolFileUploadStatus.Failed);
                    throw;
                }
                finally
                {
                    // Runs after the Failed notification on error and before the Completed
                    // notification on success, so the envelope never outlives the attempt.
                    cpcaFile?.Delete();
                }

                await NotifyPrintJobFileUploadStatusAsync(printjob, printer, SpoolFileUploadStatus.Completed);
            }
            catch (RemoteServerException ex)
            {
                logger.Error(ex, $"Error while submission: {ex.Message}");

                return GetDeviceSelectionState(ex);
            }
            catch (HttpRequestException ex)
            {
                logger.Error(ex, $"Error connecting to remote server:{ex.Message}");

                return DeviceSelectionState.ZeroTrustServerNotReachable;
            }
            catch (OperationCanceledException e) when (e.InnerException is HttpRequestException httpRequestException)
            {
                logger.Error(httpRequestException, $"Error connecting to remote server:{httpRequestException.Message}");

                return DeviceSelectionState.ZeroTrustServerNotReachable;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unexpected error submitting print job.");

                return DeviceSelectionState.SelectedPrinterNotReachable;
            }

            // Null tells the caller the submission succeeded, because every failure inside the try
            // returns a state instead of throwing.
            return null;
        }

        private Task<UniversalOutputQueueForwardPrintJobResponse> CreateZeroTrustPrintjobAsync(IIppPrinter printer, IJob job)
        {
            return uniflowOnlineServer.SendUniversalOutputQueueForwardPrintJobRequestAsync(new UniversalOutputQueueForwardPrintJobRequest(printer.Id, false), cancellationToken);
        }

        /// <summary>
        /// Writes the CPCA-wrapped document into a new temporary file and hands that file to the
        /// caller, who must delete it. When wrapping fails, the streams are already disposed by the
        /// time the catch runs, so the partial file can be deleted before the exception is
        /// rethrown.
        /// </summary>
        private async Task<FileInfo> CreateCpcaEnvelopeAsync(IJob job)
        {
            var tempFile = new TempFile();
            var jobInformation = job.CreateJobInformation();

            try
            {
                using (var readStream = job.Document.File.OpenRead())
                using (var writeStream = tempFile.Info.OpenWrite())
                {
                    await cpcaService.WrapAsync(jobInformation, readStream, writeStream);
                }
            }
            catch
            {
                tempFile.Info.Delete();
                throw;
            }

            return tempFile.Info;
        }

        private async Task NotifyPrintJobFileUploadStatusAsync(UniversalOutputQueueForwardPrintJobResponse printjob, IIppPrinter printer, SpoolFileUploadStatus status)
        {
            await uniflowOnlineServer.SendUniversalOutputQueueForwardPrintJobReadyRequestAsync(
                        printjob.JobId,
                        new UniversalOutputQueueForwardPrintJobReadyRequest(printer.Id, status),
                        cancellationToken);
        }

        /// <summary>
        /// The exception type is checked before the HTTP status, so a blob upload exception gives
        /// ConvertToSecurePrintJob even if its status is 409. Any other RemoteServerException with
        /// status 409 (Conflict) gives SelectedPrinterIsLocked, and any other status, such as 500,
        /// gives SelectedPrinterNotReachable.
        /// </summary>
        private DeviceSelectionState GetDeviceSelectionState(RemoteServerException remoteServerException)
        {
            if (remoteServerException is UniversalOutputQueuePrintJobBlobUploadException)
            {
                return DeviceSelectionState.ConvertToSecurePrintJob;
            }
            else if ((int)remoteServerException.Response.StatusCode == 409)
            {
                return DeviceSelectionState.SelectedPrinterIsLocked;
            }

            return DeviceSelectionState.SelectedPrinterNotReachable;
        }
    }
}
