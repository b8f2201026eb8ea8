/*
 * Print jobs handed to SubmitAsync are queued and processed one at a time by a background worker
 * that confirms the user and location, then either sends the job to the cloud secure-print
 * endpoint as multipart form data or, when the universal output queue is enabled, routes it to a
 * chosen printer. Printer routing uses a remembered choice, an automatic pick when only one target
 * exists, or a device selection dialog; that dialog and the location dialog are awaited by polling
 * isWindowShowing, which the public callback methods clear. Direct IPP submission encodes a
 * Print-Job request and posts it to the printer, while the zero-trust path registers a job with
 * the management server, uploads a wrapped document to a returned blob URL and reports the upload
 * status. Failed printer submissions re-enter the routing logic with an error state and the
 * failing printer excluded. Disposal cancels the shared token, waits for the worker and then
 * disposes the HTTP client.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using NLog;
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Codec.Codec;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Data.Configuration;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Data.Remote.Abstraction;
using FenriVo.SmartClient.Data.Remote.Implementation;
using FenriVo.SmartClient.Data.Remote.Model;
using FenriVo.SmartClient.Infrastructure;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction.IppJob;
using FenriVo.SmartClient.Logic.Events;
using FenriVo.SmartClient.Logic.Immutable;
using FenriVo.SmartClient.Logic.Implementation.Finishing;
using FenriVo.SmartClient.Logic.Implementation.IppJob;
using FenriVo.SmartClient.ViewModel.Abstraction;
using FenriVo.Utility.IO;
using FenriVo.Utility.System;
using SmartClient.Shared.Logic.Implementation.Cpca;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Attribute = FenriVo.Ipp.Codec.Attributes.Attribute;
using IppFinishing = FenriVo.Ipp.Codec.Attributes.Types.Finishing;

namespace FenriVo.SmartClient.Logic.Implementation
{
    /// <summary>
    /// State for the job being processed lives in fields rather than parameters, because the dialog
    /// callbacks arrive as separate calls and must find the same job, flag and selection that the
    /// worker set up.
    /// </summary>
    public class UniFlowOnlineSubmissionService : ManagedResource, IDialogBasedSubmissionService
    {
        /// <summary>
        /// Per-call time limit applied through WithTimeoutAsync to printer requests and to the HEAD
        /// probe before an upload; the HTTP client itself has no timeout.
        /// </summary>
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Cancelled only in DisposeManaged; it ends the worker loop, the dialog polling loops and
        /// the server and upload requests that take its token.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private readonly IManagementServer managementServer;
        private readonly IPeerAuthorizationService peerAuthorizationService;
        private readonly IPeerManager peerManager;
        private readonly IDialogs dialogs;
        private readonly IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration;
        private readonly ICpcaService cpcaService;
        private readonly ILogger logger;
        private readonly HttpClient httpClient;
        /// <summary>
        /// Task of the worker started in the constructor; DisposeManaged waits on it after
        /// cancelling.
        /// </summary>
        private readonly Task directPrintJobQueueWorker;
        /// <summary>
        /// FIFO of accepted jobs, touched by SubmitAsync and the worker from different threads, so
        /// it is only accessed under a lock on itself.
        /// </summary>
        private readonly Queue<IJob> directPrintJobQueue = new Queue<IJob>();
        /// <summary>
        /// The job the worker is handling, or null while idle; dialog callbacks compare the job id
        /// they receive against it and submit it.
        /// </summary>
        private IJob currentDirectPrintJob;
        /// <summary>
        /// Remembered routing choice as expiry instant in UTC and printer; a null printer means
        /// secure print was chosen. The field is null when nothing is remembered or after the
        /// expiry has been seen.
        /// </summary>
        private Tuple<DateTime, IIppPrinter> rememberedPrinter;
        /// <summary>
        /// Printer picked last in the device dialog, set to null after choosing secure print; it is
        /// preselected the next time the dialog opens and reused by the Continue action.
        /// </summary>
        private IIppPrinter lastSelectedPrinter;
        /// <summary>
        /// Handshake flag: set before a dialog is shown, polled by the waiting worker, cleared by
        /// the callback that finishes the interaction.
        /// </summary>
        private bool isWindowShowing;
        /// <summary>
        /// Result of the location dialog, written by LocationSelectionWindowCallbackAsync and read
        /// by EnsureHasLocationAsync once the wait ends.
        /// </summary>
        private bool hasSelectedLocation;

        public UniFlowOnlineSubmissionService(
            IManagementServer managementServer,
            IPeerAuthorizationService peerAuthorizationService,
            IPeerManager peerManager,
            IDialogs dialogs,
            IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration,
            IProxyCredentialProvider proxyCredentialProvider,
            ICpcaService cpcaService,
            ILogger logger)
        {
            this.managementServer = managementServer;
            this.peerAuthorizationService = peerAuthorizationService;
            this.peerManager = peerManager;
            this.dialogs = dialogs;
            this.universalOutputQueueIppConfiguration = universalOutputQueueIppConfiguration;
            this.cpcaService = cpcaService;
            this.logger = logger;

            // Infinite timeout on the client so each call sets its own limit via WithTimeoutAsync;
            // requests go through RequestHandler for system proxy settings and per-request proxy
            // credentials.
            this.httpClient = new HttpClient(new RequestHandler(proxyCredentialProvider)) { Timeout = Timeout.InfiniteTimeSpan };
            // The worker starts here and runs until disposal, so jobs submitted right after
            // construction are already picked up.
            this.directPrintJobQueueWorker = StartDirectPrintJobQueueWorkerAsync();
        }

        /// <summary>
        /// Raised with null arguments right after JobInformation is replaced and just before the
        /// device selection dialog is shown.
        /// </summary>
        public event EventHandler<IDialogBasedSubmissionService, EventArgs> JobInformationChanged;

        /// <summary>
        /// Job details, printer list and dialog configuration for the current device selection,
        /// built in ShowWindowAsync.
        /// </summary>
        public IJobInformation JobInformation { get; private set; }

        /// <summary>
        /// Only queues the job for the worker, so the returned task completes at once and says
        /// nothing about the outcome.
        /// </summary>
        public Task SubmitAsync(IJob job)
        {
            // A job is accepted only when its requesting user name, without language tag, equals
            // the user name of the account running this process; any other job is logged and
            // dropped.
            if (job.RequestingUser.Value.WithoutLanguage == Environment.UserName)
            {
                // The queue is a plain Queue<IJob> and the worker thread dequeues from it
                // concurrently, so every access takes a lock on the queue.
                lock (this.directPrintJobQueue)
                {
                    this.directPrintJobQueue.Enqueue(job);
                }
            }
            else
            {
                this.logger.Warn($"The print job: \"{job.JobName}\" was not enqueued because the Environment UserName {Environment.UserName} did not match the Request UserName {job.RequestingUser.Value.WithoutLanguage}.");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Each pass takes at most one job from the queue, checks user and location, then submits
        /// it through secure print or printer routing. A job is finished only when that call
        /// returns, including any dialog waits, so jobs are handled strictly one after another.
        /// </summary>
        private Task StartDirectPrintJobQueueWorkerAsync()
        {
            return Task.Run(async () =>
            {
                try
                {
                    while (!this.cancellation.IsCancellationRequested)
                    {
                        try
                        {
                            IJob nextJob = null;
                            lock (this.directPrintJobQueue)
                            {
                                if (this.directPrintJobQueue.Count > 0)
                                {
                                    nextJob = this.directPrintJobQueue.Dequeue();
                                }
                            }

                            // An empty queue clears currentDirectPrintJob and sleeps 100 ms before
                            // polling again; cancellation during the delay throws and ends the
                            // worker through the outer catch.
                            if (nextJob == null)
                            {
                                this.currentDirectPrintJob = null;
                                await Task.Delay(100, this.cancellation.Token);
                                continue;
                            }

                            this.currentDirectPrintJob = nextJob;
                            // A failed user or location check skips the job; it has already been
                            // dequeued and is not retried.
                            var hasUser = await this.EnsureHasUserAsync();
                            if (!hasUser)
                            {
                                continue;
                            }

                            var hasLocation = await this.EnsureHasLocationAsync();
                            if (!hasLocation)
                            {
                                continue;
                            }

                            // Without the universal output queue every job goes straight to secure
                            // print; otherwise printer routing decides.
                            if (!this.universalOutputQueueIppConfiguration.IsUniversalOutputQueueEnabled)
                            {
                                await this.SubmitSecurePrintJobAsync(this.currentDirectPrintJob);
                            }
                            else
                            {
                                await this.ProcessCurrentDirectPrintJobAsync();
                            }
                        }
                        catch (InvalidIppConfigurationException)
                        {
                            // Reading configuration such as Printers can throw this; the user gets
                            // an alert and the worker moves on to the next job after a short
                            // pause.
                            this.logger.Error($"Processing of the job {this.currentDirectPrintJob?.Id?.Value} failed due to invalid IPP configuration.");
                            this.dialogs.ShowAlert(Resources.UniFlowOnlineSubmissionService.Title, Resources.UniFlowOnlineSubmissionService.InvalidIppConfiguration);
                            await Task.Delay(100, this.cancellation.Token);
                        }
                        catch (Exception exception)
                        {
                            // Any other failure is only logged. If it came from cancellation, the
                            // Task.Delay in this handler throws again, which leaves the inner
                            // handlers and reaches the outer catch that stops the worker.
                            this.logger.Error(exception, $"Processing of the job {this.currentDirectPrintJob?.Id?.Value} failed: {exception.Message}.");
                            await Task.Delay(100, this.cancellation.Token);
                        }
                    }
                }
                catch (ThreadInterruptedException)
                {
                    // The worker ends quietly on interruption or cancellation, so its task
                    // completes normally and Task.WaitAll in DisposeManaged returns.
                    return;
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            });
        }

        /// <summary>
        /// Chooses where the current job goes. state is handed to the dialog when one is shown;
        /// excludedPrinterId names a printer that just failed, so it is neither reused from memory
        /// nor counted as a target.
        /// </summary>
        private async Task ProcessCurrentDirectPrintJobAsync(
            DeviceSelectionState state = DeviceSelectionState.SelectPrinter,
            Guid? excludedPrinterId = null)
        {
            try
            {
                var rememberedPrinter = this.GetRememberedPrinterSelection();
                // Targets left: configured printers, plus one for secure print when enabled, minus
                // one for an excluded printer. Example: 3 printers, secure print on and one
                // excluded give 3 + 1 - 1 = 3.
                var printersCount = this.universalOutputQueueIppConfiguration.Printers.Count
                                    + (this.universalOutputQueueIppConfiguration.IsSecurePrintOptionEnabled ? 1 : 0)
                                    - (excludedPrinterId.HasValue ? 1 : 0);

                // Checks in order: a remembered printer that is not excluded is used silently; a
                // remembered null printer means secure print; no target shows the dialog in error
                // state; a single target is used directly unless the dialog must always show;
                // otherwise the dialog opens.
                if (rememberedPrinter?.Item1 != null && rememberedPrinter.Item1.Id != excludedPrinterId)
                {
                    await this.DoSubmitUniversalOutputQueuePrintJobAsync(this.currentDirectPrintJob, rememberedPrinter.Item1);
                }
                else if (rememberedPrinter != null && rememberedPrinter.Item1 == null)
                {
                    await this.SubmitSecurePrintJobAsync(this.currentDirectPrintJob);
                }
                else if (printersCount == 0)
                {
                    await this.ShowWindowAsync(DeviceSelectionState.ErrorOccurredWhenSubmitting);
                }
                else if (printersCount == 1 && !this.universalOutputQueueIppConfiguration.IsSelectionWindowAlwaysShown)
                {
                    // Here the count is one with secure print enabled, so no printer is left
                    // besides secure print and that is used.
                    if (this.universalOutputQueueIppConfiguration.IsSecurePrintOptionEnabled)
                    {
                        await this.SubmitSecurePrintJobAsync(this.currentDirectPrintJob);
                    }
                    else
                    {
                        // First takes the first printer that is not excluded; e.g. printers A and
                        // B with A excluded picks B.
                        await this.DoSubmitUniversalOutputQueuePrintJobAsync(this.currentDirectPrintJob, this.universalOutputQueueIppConfiguration.Printers.First(p => p.Id != excludedPrinterId));
                    }
                }
                else
                {
                    await this.ShowWindowAsync(
                        state,
                        excludedPrinterId);
                }
            }
            catch (InvalidIppConfigurationException)
            {
                // Caught here as well because this method is re-entered from submission error
                // handlers, where the exception would otherwise escape into their own catches.
                this.logger.Error($"Processing of the job {this.currentDirectPrintJob?.Id?.Value} failed due to invalid IPP configuration.");
                this.dialogs.ShowAlert(Resources.UniFlowOnlineSubmissionService.Title, Resources.UniFlowOnlineSubmissionService.InvalidIppConfiguration);
            }
        }

        /// <summary>
        /// Succeeds once the user id lookup completes; the id itself is not used here. Only
        /// NullReferenceException turns into false; other exceptions propagate to the worker's
        /// catch and the job is dropped.
        /// </summary>
        private async Task<bool> EnsureHasUserAsync()
        {
            try
            {
                await this.peerAuthorizationService.GetUserIdAsync(this.cancellation.Token);
                return true;
            }
            catch (NullReferenceException exception)
            {
                this.logger.Error("Trying to print, but got no user id.", exception);
                return false;
            }
        }

        private async Task<bool> EnsureHasLocationAsync()
        {
            // When the peer manager does not ask for the location popup, the check passes at once.
            if (!this.peerManager.GetShowLocationPopup())
            {
                return true;
            }

            // Reset first so a value left from an earlier dialog cannot let this job through if
            // the wait ends without a callback.
            this.hasSelectedLocation = false;
            await this.ShowLocationSelectionWindowAsync();
            return this.hasSelectedLocation;
        }

        /// <summary>
        /// Shows the dialog and polls every 100 ms until a callback clears isWindowShowing or the
        /// token is cancelled; cancellation makes Task.Delay throw OperationCanceledException,
        /// which is not caught here and reaches the worker.
        /// </summary>
        private async Task ShowLocationSelectionWindowAsync()
        {
            this.isWindowShowing = true;

            this.dialogs.ShowLocationSelectionDialog();
            while (!this.cancellation.Token.IsCancellationRequested && this.isWindowShowing)
            {
                try
                {
                    await Task.Delay(100, this.cancellation.Token);
                }
                catch (ThreadInterruptedException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Called when the location dialog closes; calls arriving while no dialog is awaited are
        /// logged and ignored. A declined selection releases the waiting worker at once, while a
        /// chosen location releases it only from ExecuteAfterClosedValidation.
        /// </summary>
        public Task LocationSelectionWindowCallbackAsync(bool hasSelectedLocation, string locationId)
        {
            if (!this.isWindowShowing)
            {
                this.logger.Error("Unexpected state: Program execution resumed while waiting for user interaction.");
                return Task.CompletedTask;
            }

            this.hasSelectedLocation = hasSelectedLocation;
            if (!hasSelectedLocation)
            {
                this.isWindowShowing = false;
                return Task.CompletedTask;
            }

            // Releases the worker and reads Printers only to surface an invalid configuration as
            // an alert at this point rather than later inside the job.
            void ExecuteAfterClosedValidation()
            {
                this.isWindowShowing = false;
                try
                {
                    _ = this.universalOutputQueueIppConfiguration.Printers;
                }
                catch (InvalidIppConfigurationException)
                {
                    this.logger.Error($"Processing of the job {this.currentDirectPrintJob?.Id?.Value} failed due to invalid IPP configuration.");
                    this.dialogs.ShowAlert(Resources.UniFlowOnlineSubmissionService.Title, Resources.UniFlowOnlineSubmissionService.InvalidIppConfiguration);
                }
            }

            // Registered before UpdateLocation so it is already in place when the location change
            // is applied.
            this.universalOutputQueueIppConfiguration.ResumeAfterChanged(ExecuteAfterClosedValidation);
            this.peerManager.UpdateLocation(locationId);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Publishes JobInformation, raises JobInformationChanged, opens the device dialog and
        /// waits until WindowCallbackAsync clears isWindowShowing. The submission chosen in the
        /// dialog runs inside that callback, so this wait also covers it.
        /// </summary>
        private async Task ShowWindowAsync(
            DeviceSelectionState state = DeviceSelectionState.SelectPrinter,
            Guid? excludedPrinterId = null)
        {
            try
            {
                this.isWindowShowing = true;

                // The last configuration argument preselects the printer chosen last time unless
                // it is the excluded one; with no last printer it is null too.
                this.JobInformation = new JobInformation(
                    new JobDetails(
                        this.currentDirectPrintJob.Id,
                        this.currentDirectPrintJob.JobName.Value.WithoutLanguage),
                    this.universalOutputQueueIppConfiguration.Printers,
                    new DeviceSelectionConfiguration(
                        state,
                        this.universalOutputQueueIppConfiguration.IsSecurePrintOptionEnabled,
                        true,
                        excludedPrinterId,
                        this.lastSelectedPrinter?.Id == excludedPrinterId ? null : this.lastSelectedPrinter?.Id)
                        );

                // Raised before the dialog opens so the dialog reads the new JobInformation.
                this.JobInformationChanged?.Invoke(this, null);
                this.dialogs.ShowDeviceSelectionDialog();
                while (!this.cancellation.Token.IsCancellationRequested && this.isWindowShowing)
                {
                    try
                    {
                        await Task.Delay(100, this.cancellation.Token);
                    }
                    catch (ThreadInterruptedException)
                    {
                        return;
                    }
                }
            }
            catch (InvalidIppConfigurationException)
            {
                this.logger.Error($"Processing of the job {this.currentDirectPrintJob?.Id?.Value} failed due to invalid IPP configuration.");
                this.dialogs.ShowAlert(Resources.UniFlowOnlineSubmissionService.Title, Resources.UniFlowOnlineSubmissionService.InvalidIppConfiguration);
            }
        }

        /// <summary>
        /// Handles the device dialog result, ignored unless a dialog is awaited and jobId matches
        /// the current job. A failed submission may reopen the dialog through
        /// ProcessCurrentDirectPrintJobAsync; this call then waits for that new dialog before its
        /// finally clears the flag and releases the worker.
        /// </summary>
        public async Task WindowCallbackAsync(DeviceSelectionAction action, JobId jobId, IIppPrinter printer, TimeSpan? rememberPrinterTime)
        {
            if (!this.isWindowShowing)
            {
                this.logger.Error("Unexpected state: Program execution resumed while waiting for user interaction.");
                return;
            }

            if (jobId != this.currentDirectPrintJob.Id)
            {
                this.logger.Error("Unexpected state: Current Job Id changed while waiting for user interaction.");
                return;
            }

            try
            {
                switch (action)
                {
                    case DeviceSelectionAction.DirectPrint:
                        // Direct print stores the printer for preselection and Continue, and
                        // remembers it for rememberPrinterTime when one is given.
                        this.lastSelectedPrinter = printer;
                        this.SetRememberedPrinterSelection(printer, rememberPrinterTime);
                        await this.DoSubmitUniversalOutputQueuePrintJobAsync(this.currentDirectPrintJob, printer);
                        return;

                    case DeviceSelectionAction.SecurePrint:
                        // Secure print remembers a null printer, which
                        // ProcessCurrentDirectPrintJobAsync later routes to secure print.
                        this.lastSelectedPrinter = null;
                        this.SetRememberedPrinterSelection(null, rememberPrinterTime);
                        await this.SubmitSecurePrintJobAsync(this.currentDirectPrintJob);
                        return;

                    case DeviceSelectionAction.Continue:
                        // Continue repeats the last dialog choice: secure print when no printer
                        // was picked, otherwise that printer.
                        if (this.lastSelectedPrinter == null)
                        {
                            await this.SubmitSecurePrintJobAsync(this.currentDirectPrintJob);
                        }
                        else
                        {
                            await this.DoSubmitUniversalOutputQueuePrintJobAsync(this.currentDirectPrintJob, this.lastSelectedPrinter);
                        }

                        break;

                    // Cancel sends nothing; the job is dropped once finally releases the worker.
                    case DeviceSelectionAction.Cancel:
                        break;
                    default:
                        // An unknown action throws, is logged by the catch below, and the flag is
                        // still cleared.
                        throw new EnumMemberNotConsideredException(typeof(DeviceSelectionAction), action);
                }
            }
            catch (Exception exception)
            {
                this.logger.Error(exception, "Error in WindowCallbackAsync: " + exception.Message);
            }
            finally
            {
                // Cleared in finally so the worker's wait in ShowWindowAsync ends even after an
                // error.
                this.isWindowShowing = false;
            }
        }

        /// <summary>
        /// A time stores now plus that span as the UTC expiry; no time clears any earlier memory.
        /// Example: remembering for 30 minutes lets the choice apply to jobs routed within the next
        /// 30 minutes.
        /// </summary>
        private void SetRememberedPrinterSelection(IIppPrinter printer, TimeSpan? rememberPrinterTime)
        {
            if (rememberPrinterTime != null)
            {
                this.rememberedPrinter = new Tuple<DateTime, IIppPrinter>(DateTime.UtcNow.Add(rememberPrinterTime.Value), printer);
                return;
            }

            this.rememberedPrinter = null;
        }

        /// <summary>
        /// Returns null when nothing is remembered, or when the expiry lies before now, clearing
        /// the memory; otherwise a one-item tuple around the printer. The wrapper lets a remembered
        /// null printer, meaning secure print, differ from having no memory at all.
        /// </summary>
        private Tuple<IIppPrinter> GetRememberedPrinterSelection()
        {
            if (this.rememberedPrinter == null)
            {
                return null;
            }
            else if (this.rememberedPrinter.Item1 < DateTime.UtcNow)
            {
                this.rememberedPrinter = null;
                return null;
            }

            return new Tuple<IIppPrinter>(this.rememberedPrinter.Item2);
        }

        private async Task DoSubmitUniversalOutputQueuePrintJobAsync(IJob job, IIppPrinter printer)
        {
            // Zero-trust configuration sends the job through the management server and a blob
            // upload; otherwise it is posted straight to the printer.
            if (this.universalOutputQueueIppConfiguration.IsZeroTrustConfigurationEnabled)
            {
                await this.DoSubmitZeroTrustPrintJobAsync(job, printer);
            }
            else
            {
                await this.DoSubmitDirectPrintJobAsync(job, printer);
            }
        }

        private async Task DoSubmitZeroTrustPrintJobAsync(IJob job, IIppPrinter printer)
        {
            try
            {
                // Steps: register a forward job for the printer, wrap the document in a CPCA
                // envelope, upload it to the blob URL, then report Completed.
                var printjob = await this.CreateZeroTrustPrintjobAsync(printer, job);

                try
                {
                    var document = await this.CreateCpcaEnvelopeAsync(job);
                    await this.UploadBlobToSasUriAsync(printjob, document);
                }
                catch
                {
                    // An envelope or upload failure is reported to the server as Failed before
                    // rethrowing; the rethrown exception is then handled by the catches below.
                    await this.NotifyPrintJobFileUploadStatusAsync(printjob, printer, SpoolFileUploadStatus.Failed);
                    throw;
                }

                await this.NotifyPrintJobFileUploadStatusAsync(printjob, printer, SpoolFileUploadStatus.Completed);
            }
            catch (RemoteServerException exception)
            {
                // Server errors reopen routing with a state chosen by GetDeviceSelectionState and
                // this printer excluded, unless the service is being disposed.
                this.logger.Error(exception, "Error while submission: " + exception.Message);
                try
                {
                    if (!this.cancellation.Token.IsCancellationRequested)
                    {
                        await this.ProcessCurrentDirectPrintJobAsync(this.GetDeviceSelectionState(exception), printer?.Id);
                    }
                }
                catch (Exception exc2)
                {
                    this.logger.Error(exc2, "Error while waiting for user interaction: " + exc2.Message);
                }
            }
            catch (HttpRequestException e)
            {
                // Network failures, and timeouts wrapping an HttpRequestException, both lead to
                // the server-not-reachable state with the printer excluded.
                this.logger.Error(e, "Error connecting to remote server:" + e.Message);
                await this.ProcessCurrentDirectPrintJobAsync(DeviceSelectionState.ZeroTrustServerNotReachable, printer?.Id);
            }
            catch (TaskCanceledException timeoutException) when (timeoutException.InnerException is HttpRequestException httpRequestException)
            {
                this.logger.Error(httpRequestException, "Error connecting to remote server:" + httpRequestException.Message);
                await this.ProcessCurrentDirectPrintJobAsync(DeviceSelectionState.ZeroTrustServerNotReachable, printer?.Id);
            }
            catch (Exception exc)
            {
                // Any other error, including cancellation without an inner HttpRequestException,
                // is only logged and the job is not resubmitted.
                this.logger.Error(exc, "Unexpected error submitting print job.");
            }
        }

        private DeviceSelectionState GetDeviceSelectionState(RemoteServerException remoteServerException)
        {
            // The blob upload check comes first, so an upload failure yields
            // ConvertToSecurePrintJob whatever its status. Otherwise a 409 Conflict gives
            // SelectedPrinterIsLocked and any other status, such as 503, gives
            // SelectedPrinterNotReachable.
            if (remoteServerException is UniversalOutputQueuePrintJobBlobUploadException)
            {
                return DeviceSelectionState.ConvertToSecurePrintJob;
            }
            if (remoteServerException.Response.StatusCode == HttpStatusCode.Conflict)
            {
                return DeviceSelectionState.SelectedPrinterIsLocked;
            }

            return DeviceSelectionState.SelectedPrinterNotReachable;
        }

        /// <summary>
        /// Posts the encoded Print-Job request to the printer with the 10-second limit. An HTTP
        /// error status or an unsuccessful IPP status reopens routing as
        /// SelectedPrinterDoesNotSupportFinishingOptions; any exception, including a timeout or a
        /// failed finishing-defaults query, reopens it as SelectedPrinterNotReachable. The printer
        /// is excluded in each case.
        /// </summary>
        private async Task DoSubmitDirectPrintJobAsync(IJob job, IIppPrinter printer)
        {
            try
            {
                using var requestStream = await this.GenerateDirectPrintJobRequestAsync(job, printer);
                var responseMessage = await this.httpClient.WithTimeoutAsync(
                        DefaultTimeout,
                        (httpClient, token) => httpClient.PostAsync(this.MapIppUri(printer.IppPrinterUri), new StreamContent(requestStream), token),
                        this.cancellation.Token);

                // During disposal the response is ignored so no dialog is opened.
                if (!this.cancellation.Token.IsCancellationRequested)
                {
                    if (!responseMessage.IsSuccessStatusCode)
                    {
                        this.logger.Warn($"Sent to printer {printer.IppPrinterUri}, received {responseMessage.StatusCode}.");
                        await this.ProcessCurrentDirectPrintJobAsync(DeviceSelectionState.SelectedPrinterDoesNotSupportFinishingOptions, printer.Id);
                        return;
                    }

                    using var responseStream = await responseMessage.Content.ReadAsStreamAsync();
                    // The HTTP status can be successful while the IPP status inside the body
                    // reports failure, so the body is decoded and checked as well.
                    var ippDecoder = new IppDecoder(responseStream);
                    var response = await ippDecoder.DecodeResponseAsync();
                    if (!response.StatusCode.IsSuccessful)
                    {
                        this.logger.Warn($"Sent to printer {printer.IppPrinterUri}, received {response.StatusCode}.");
                        // The unsupported-attributes group lists the job attributes the printer
                        // rejected; it is only logged.
                        var unsupportedAttributes = response.AttributeGroups.FirstOrDefault(group => group.Tag == AttributeGroupTag.UnsupportedAttributes);
                        if (unsupportedAttributes != null)
                        {
                            this.logger.Warn("Printer reported unsupported attributes: " + string.Join(", ", unsupportedAttributes.Select(unsupportedAttribute => unsupportedAttribute.ToString())));
                        }

                        await this.ProcessCurrentDirectPrintJobAsync(DeviceSelectionState.SelectedPrinterDoesNotSupportFinishingOptions, printer.Id);
                    }
                }
            }
            catch (Exception exception)
            {
                this.logger.Error(exception, "Error while submission: " + exception.Message);
                try
                {
                    if (!this.cancellation.Token.IsCancellationRequested)
                    {
                        await this.ProcessCurrentDirectPrintJobAsync(DeviceSelectionState.SelectedPrinterNotReachable, printer?.Id);
                    }
                }
                catch (Exception exc2)
                {
                    this.logger.Error(exc2, "Error while waiting for user interaction: " + exc2.Message);
                }
            }
        }

        private string MapIppUri(string ippPrinterUri)
        {
            if (!ippPrinterUri.StartsWith("ipp", StringComparison.OrdinalIgnoreCase))
            {
                return ippPrinterUri;
            }

            var uri = new Uri(ippPrinterUri);
            var mapped = new UriBuilder(ippPrinterUri);
            if (uri.IsDefaultPort)
            {
                mapped.Port = 631;
            }

            switch (uri.Scheme)
            {
                case "ipp":
                    mapped.Scheme = "http";
                    break;
                case "ipps":
                    mapped.Scheme = "https";
                    break;
                default:
                    throw new InvalidOperationException("Cannot map scheme " + uri.Scheme);
            }

            return mapped.ToString();
        }

        private async Task<Stream> GenerateDirectPrintJobRequestAsync(IJob job, IIppPrinter printer)
        {
            // finishings is left out when the job has no options, or when its only option is None
            // and the printer's default is exactly None, so the printer applies its own default.
            // Example: default [None] omits it, while default [Staple] keeps finishings sent
            // explicitly as [None].
            var useDefaultFinishing = false;

            if (job.FinishingOptions == null)
            {
                useDefaultFinishing = true;
            }
            else if (job.FinishingOptions.Count == 1 && job.FinishingOptions.First() == IppFinishing.None)
            {
                var finishingDefaults = await this.GetFinishingDefaultsAsync(printer);
                // Compared as sets of equal length; e.g. job [None] against default [None, Staple]
                // differs in length and keeps the attribute.
                useDefaultFinishing = finishingDefaults.Length == job.FinishingOptions.Count
                                      && finishingDefaults.All(finishingOption => job.FinishingOptions.Contains(finishingOption))
                                      && job.FinishingOptions.All(finishingOption => finishingDefaults.Contains(finishingOption));
            }

            var stream = new MemoryStream();
            var requestEncoder = new IppEncoder(stream);
            // The request id comes from the job id, the null finishings entry is removed by Where
            // before the job group is built, and the document follows the attribute groups.
            var request = new IppRequest(
                OperationId.PrintJob,
                new RequestId(job.Id.Value),
                new[]
                {
                    AttributeGroup.Operation(
                        Attribute.Charset(new CharsetValue("utf-8")),
                        Attribute.NaturalLanguage(new NaturalLanguageValue("en")),
                        Attribute.PrinterUri(new Uri(printer.IppPrinterUri)),
                        Attribute.RequestingUserName(job.RequestingUser.Value.WithoutLanguage),
                        Attribute.DocumentFormat("application/pdf")),
                    AttributeGroup.Job(
                        new[]
                        {
                            useDefaultFinishing ? null : Attribute.Finishings(job.FinishingOptions.ToArray()),
                            Attribute.PrintColorMode(job.ColorMode),
                            Attribute.Sides(job.DuplexMode),
                            Attribute.Copies(job.NumberOfCopies),
                            Attribute.OrientationRequested(job.Orientation),
                            Attribute.PrintScaling(job.Scaling),
                            Attribute.PrintQuality(job.PrintQuality),
                            new Attribute(
                                AttributeName.MediaCollection,
                                new CollectionValueBuilder { { AttributeName.MediaSource, new KeywordValue(job.MediaSource.Value) } })
                        }
                        .Where(attribute => attribute != null).ToArray())
                }, job.Document);
            await requestEncoder.EncodeRequestAsync(request);
            // Rewound so StreamContent sends from the first byte; the caller owns and disposes the
            // stream.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Sends Get-Printer-Attributes asking only for finishings-default, posts it with the
        /// 10-second limit and converts the returned enum values to finishing values. A missing
        /// printer-attributes group or attribute makes First throw InvalidOperationException, which
        /// DoSubmitDirectPrintJobAsync handles as printer not reachable.
        /// </summary>
        private async Task<IppFinishing[]> GetFinishingDefaultsAsync(IIppPrinter printer)
        {
            var requestStream = new MemoryStream();
            var requestEncoder = new IppEncoder(requestStream);
            var request = new IppRequest(
                OperationId.GetPrinterAttributes,
                new RequestId(1),
                new[]
                {
                    AttributeGroup.Operation(
                        Attribute.Charset(new CharsetValue("utf-8")),
                        Attribute.NaturalLanguage(new NaturalLanguageValue("en")),
                        Attribute.PrinterUri(new Uri(printer.IppPrinterUri)),
                        Attribute.RequestingUserName("smartclient"),
                        Attribute.DocumentFormat("application/pdf"),
                        new Attribute(AttributeName.RequestedAttributes, new AttributeValue[] { new KeywordValue(AttributeName.FinishingsDefault.Value) }))
                });
            await requestEncoder.EncodeRequestAsync(request);
            requestStream.Seek(0, SeekOrigin.Begin);
            return (await new IppDecoder(await (await this.httpClient
                    .WithTimeoutAsync(
                        DefaultTimeout,
                        (httpClient, token) => httpClient.PostAsync(new Uri(this.MapIppUri(printer.IppPrinterUri)), new StreamContent(requestStream), token)))
                .Content.ReadAsStreamAsync())
                .DecodeResponseAsync()).AttributeGroups.First(group => group.Tag == AttributeGroupTag.PrinterAttributes)
                .First(attribute => attribute.Name == AttributeName.FinishingsDefault)
                .GetValues<EnumValue>()
                .Select(value => new IppFinishing(value.Value))
                .ToArray();
        }

        /// <summary>
        /// Only CompletelyInCloud has a case, and GetPrintJobHandlingModeAsync always returns it,
        /// so every secure print goes to SubmitJobToUniFlowOnlineAsync.
        /// </summary>
        private async Task SubmitSecurePrintJobAsync(IJob job)
        {
            var printMode = await this.GetPrintJobHandlingModeAsync();
            switch (printMode)
            {
                case PrintJobHandlingMode.CompletelyInCloud:
                    await this.SubmitJobToUniFlowOnlineAsync(job);
                    break;
            }
        }

        private Task<PrintJobHandlingMode> GetPrintJobHandlingModeAsync()
        {
            return Task.FromResult(PrintJobHandlingMode.CompletelyInCloud);
        }

        /// <summary>
        /// Posts the document as multipart form data to the management server under the current
        /// user's id.
        /// </summary>
        private async Task SubmitJobToUniFlowOnlineAsync(IJob job)
        {
            // A document over the configured maximum payload gets an alert and is skipped without
            // an exception, so the worker simply moves on.
            if ((ulong)job.Document.File.Length > this.universalOutputQueueIppConfiguration.MaximumRequestPayloadLength)
            {
                this.dialogs.ShowAlert(Resources.UniFlowOnlineSubmissionService.PrintError, Resources.UniFlowOnlineSubmissionService.DocumentTooLargeError);
                return;
            }

            // The file stream stays open until the post finishes because the file part reads from
            // it.
            using var stream = job.Document.File.Open(FileMode.Open);
            try
            {
                // Parts: an empty JSON metadata object, the PDF with the job name percent-escaped
                // as file name (e.g. "Q1 report" becomes "Q1%20report"), and the finishing
                // settings as JSON.
                var parts = new Dictionary<string, HttpContent>
                            {
                                {"metadata", new StringContent("{}", Encoding.UTF8, "application/json").AddHeader("Content-Disposition", "form-data; name=\"metadata\"")},
                                {"filecontent", new StreamContent(stream).AddHeader("Content-Type", "application/pdf").AddHeader("Content-Disposition", "form-data; name=\"filecontent\"" + $"; filename=\"{Uri.EscapeDataString(job.JobName.Value.WithoutLanguage)}\"")},
                                {"finishings", new StringContent(this.MapToFinishingOptions(job), Encoding.UTF8, "application/json").AddHeader("Content-Disposition", "form-data; name=\"finishings\"") }
                            };
                var userId = await this.peerAuthorizationService.GetUserIdAsync(this.cancellation.Token);
                await this.managementServer
                    .BuildUniFlowOnlineJobSubmissionRequest(userId)
                    .WithAuthorization(this.peerAuthorizationService)
                    .PostMultipartFormAsync(parts);
            }
            catch (Exception submitException)
            {
                // The alert is shown here; rethrowing lets the worker log the failure too.
                this.HandleException(submitException, job);
                throw;
            }
        }

        /// <summary>
        /// Asks the management server to create a forward job for the chosen printer; the response
        /// carries the job id and the blob write URL used by the later steps.
        /// </summary>
        private Task<UniversalOutputQueueForwardPrintJobResponse> CreateZeroTrustPrintjobAsync(IIppPrinter printer, IJob job)
        {
            return this.managementServer
                .BuildUniversalOutputQueueForwardPrintJobRequest()
                .WithAuthorization(this.peerAuthorizationService)
                .CanBeCanceled(this.cancellation.Token)
                .PostAsync(
                    new UniversalOutputQueueForwardPrintJobRequest(
                    printer.Id,
                    false));
        }

        /// <summary>
        /// Wraps the document with job information through the CPCA service into a temporary file.
        /// The using blocks close both streams before the FileInfo is returned, so the upload reads
        /// the complete file.
        /// </summary>
        private async Task<FileInfo> CreateCpcaEnvelopeAsync(IJob job)
        {
            var document = new TempFile();
            var information = job.CreateJobInformation();

            using (var readStream = job.Document.File.OpenRead())
            using (var writeStream = document.Info.OpenWrite())
            {
                await this.cpcaService.WrapAsync(information, readStream, writeStream);
            }

            return document.Info;
        }

        /// <summary>
        /// Sends a HEAD to the blob URL under the 10-second limit, then PUTs the whole file,
        /// bounded only by the cancellation token since the client has no timeout.
        /// </summary>
        private async Task UploadBlobToSasUriAsync(UniversalOutputQueueForwardPrintJobResponse printjob, FileInfo document)
        {
            using (var fileStream = document.OpenRead())
            {
                // 64 KiB buffer for reading the file into the request.
                var content = new StreamContent(fileStream, 65536);
                // Blob headers sent with the PUT: the blob type and the storage service version.
                content.Headers.Add("x-ms-blob-type", "BlockBlob");
                content.Headers.Add("x-ms-version", "2020-06-12");

                await this.httpClient.WithTimeoutAsync(
                    DefaultTimeout,
                    (httpClient, token) => httpClient.HeadAsync(printjob.BlobWriteSasUrl, token));

                var response = await this.httpClient.PutAsync(printjob.BlobWriteSasUrl, content, this.cancellation.Token);

                if (!response.IsSuccessStatusCode)
                {
                    // A non-success PUT throws the blob upload exception, which
                    // GetDeviceSelectionState maps to ConvertToSecurePrintJob.
                    throw new UniversalOutputQueuePrintJobBlobUploadException(response);
                }
            }
        }

        /// <summary>
        /// Tells the server, for printjob.JobId and this printer, whether the file arrived; called
        /// with Completed after a good upload and with Failed before an upload error is rethrown.
        /// </summary>
        private Task NotifyPrintJobFileUploadStatusAsync(UniversalOutputQueueForwardPrintJobResponse printjob, IIppPrinter currentPrinter, SpoolFileUploadStatus status)
        {
            return this.managementServer
                .BuildUniversalOutputQueueForwardPrintJobReadyRequest(printjob.JobId)
                .WithAuthorization(this.peerAuthorizationService)
                .CanBeCanceled(this.cancellation.Token)
                .PostAsync(
                    new UniversalOutputQueueForwardPrintJobReadyRequest(
                        currentPrinter.Id,
                        status));
        }

        /// <summary>
        /// Logs job name and size, then shows one alert chosen by exception type in this order:
        /// server error with status and reason, timeout for TaskCanceledException, network error,
        /// otherwise a generic message.
        /// </summary>
        private void HandleException(Exception exception, IJob job)
        {
            this.logger.Error(exception, $"An error occurred while submitting a job. Job Name: \"{job.JobName}\", size: {job.Document.File.Length} bytes.");

            if (exception is RemoteServerException remoteServerException)
            {
                this.dialogs.ShowAlert(
                    Resources.UniFlowOnlineSubmissionService.Title,
                    string.Format(
                        Resources.UniFlowOnlineSubmissionService.ServerError,
                        job.JobName.Value.WithoutLanguage,
                        remoteServerException.Response.StatusCode,
                        remoteServerException.Response.ReasonPhrase));
                return;
            }

            if (exception is TaskCanceledException)
            {
                this.dialogs.ShowAlert(
                    Resources.UniFlowOnlineSubmissionService.Title,
                    string.Format(
                        Resources.UniFlowOnlineSubmissionService.TimeoutError,
                        job.JobName.Value.WithoutLanguage));
                return;
            }

            if (exception is HttpRequestException)
            {
                this.dialogs.ShowAlert(
                    Resources.UniFlowOnlineSubmissionService.Title,
                    string.Format(
                        Resources.UniFlowOnlineSubmissionService.NetworkError,
                        job.JobName.Value.WithoutLanguage));
                return;
            }

            this.dialogs.ShowAlert(
                Resources.UniFlowOnlineSubmissionService.Title,
                string.Format(
                    Resources.UniFlowOnlineSubmissionService.GenericError,
                    job.JobName.Value.WithoutLanguage));
        }

        /// <summary>
        /// Body of the finishings form field. DisallowNull makes Json.NET reject a null value;
        /// MapToFinishingOptions fills all seven properties with non-null values.
        /// </summary>
        public class FinishingOptionsApiModel
        {
            [JsonProperty(Required = Required.DisallowNull)]
            public uint? CopyCount { get; set; }

            [JsonProperty(Required = Required.DisallowNull)]
            public StapleFinishingCode? Staple { get; set; }

            [JsonProperty(Required = Required.DisallowNull)]
            public EcoStapleFinishingOption? EcoStaple { get; set; }

            [JsonProperty(Required = Required.DisallowNull)]
            public DuplexFinishingCode? Duplex { get; set; }

            [JsonProperty(Required = Required.DisallowNull)]
            public HolePunchFinishingCode? HolePunch { get; set; }

            [JsonProperty(Required = Required.DisallowNull)]
            public ColorFinishingCode? Color { get; set; }

            [JsonProperty(Required = Required.DisallowNull)]
            public MediaSourceOption? MediaSource { get; set; }
        }

        /// <summary>
        /// Copies are cast to uint, a null finishing list is treated as empty, giving no punch and
        /// no stapling, and eco-staple is always Default before serializing with Json.NET.
        /// </summary>
        private string MapToFinishingOptions(IJob job)
        {
            var apiModel = new FinishingOptionsApiModel
            {
                CopyCount = (uint)job.NumberOfCopies,
                Color = this.MapColorMode(job.ColorMode),
                Duplex = this.MapDuplexMode(job.DuplexMode),
                HolePunch = this.MapHolePunch(job.FinishingOptions ?? new List<IppFinishing>()),
                Staple = this.MapStaple(job.FinishingOptions ?? new List<IppFinishing>()),
                EcoStaple = EcoStapleFinishingOption.Default,
                MediaSource = this.MapMediaSource(job.MediaSource)
            };

            return JsonConvert.SerializeObject(apiModel);
        }

        /// <summary>
        /// First match wins, most holes first: options holding both PunchTripleLeft and Punch give
        /// ThreeHolePunch; none of these gives NoHolePunch.
        /// </summary>
        private HolePunchFinishingCode? MapHolePunch(IReadOnlyCollection<IppFinishing> jobFinishingOptions)
        {
            if (jobFinishingOptions.Contains(IppFinishing.PunchQuadLeft))
            {
                return HolePunchFinishingCode.FourHolePunch;
            }

            if (jobFinishingOptions.Contains(IppFinishing.PunchTripleLeft))
            {
                return HolePunchFinishingCode.ThreeHolePunch;
            }

            if (jobFinishingOptions.Contains(IppFinishing.PunchDualLeft))
            {
                return HolePunchFinishingCode.TwoHolePunch;
            }

            if (jobFinishingOptions.Contains(IppFinishing.Punch))
            {
                return HolePunchFinishingCode.ProfessionalPunch;
            }

            return HolePunchFinishingCode.NoHolePunch;
        }

        /// <summary>
        /// First match wins in the order below, and plain Staple maps to left upper like
        /// StapleTopLeft. Example: StapleTopRight together with SaddleStitch gives
        /// StaplingRightUpper.
        /// </summary>
        private StapleFinishingCode? MapStaple(IReadOnlyCollection<IppFinishing> jobFinishingOptions)
        {
            if (jobFinishingOptions.Contains(IppFinishing.StapleTopLeft))
            {
                return StapleFinishingCode.StaplingLeftUpper;
            }

            if (jobFinishingOptions.Contains(IppFinishing.StapleBottomLeft))
            {
                return StapleFinishingCode.StaplingLeftLower;
            }

            if (jobFinishingOptions.Contains(IppFinishing.StapleTopRight))
            {
                return StapleFinishingCode.StaplingRightUpper;
            }

            if (jobFinishingOptions.Contains(IppFinishing.StapleBottomRight))
            {
                return StapleFinishingCode.StaplingRightLower;
            }

            if (jobFinishingOptions.Contains(IppFinishing.SaddleStitch))
            {
                return StapleFinishingCode.SaddleStitch;
            }

            if (jobFinishingOptions.Contains(IppFinishing.StapleDualLeft))
            {
                return StapleFinishingCode.StaplingDoubleLeft;
            }

            if (jobFinishingOptions.Contains(IppFinishing.StapleDualTop))
            {
                return StapleFinishingCode.StaplingDoubleTop;
            }

            if (jobFinishingOptions.Contains(IppFinishing.Staple))
            {
                return StapleFinishingCode.StaplingLeftUpper;
            }

            return StapleFinishingCode.NoStapling;
        }

        /// <summary>
        /// Trays 1 to 5 map one to one, the bypass tray to the multi-purpose tray, anything else to
        /// Auto.
        /// </summary>
        private MediaSourceOption MapMediaSource(MediaSource source)
        {
            if (source == MediaSource.Tray1)
            {
                return MediaSourceOption.Tray1;
            }
            if (source == MediaSource.Tray2)
            {
                return MediaSourceOption.Tray2;
            }
            if (source == MediaSource.Tray3)
            {
                return MediaSourceOption.Tray3;
            }
            if (source == MediaSource.Tray4)
            {
                return MediaSourceOption.Tray4;
            }
            if (source == MediaSource.Tray5)
            {
                return MediaSourceOption.Tray5;
            }
            if (source == MediaSource.ByPassTray)
            {
                return MediaSourceOption.MultiPurposeTray;
            }

            return MediaSourceOption.Auto;
        }

        /// <summary>
        /// Any mode other than long or short edge is sent as simplex.
        /// </summary>
        private DuplexFinishingCode? MapDuplexMode(DuplexMode jobDuplexMode)
        {
            if (jobDuplexMode == DuplexMode.LongEdge)
            {
                return DuplexFinishingCode.DuplexLongEdge;
            }

            if (jobDuplexMode == DuplexMode.ShortEdge)
            {
                return DuplexFinishingCode.DuplexShortEdge;
            }

            return DuplexFinishingCode.Simplex;
        }

        /// <summary>
        /// Any mode other than Auto or Color is sent as black and white.
        /// </summary>
        private ColorFinishingCode? MapColorMode(ColorMode jobColorMode)
        {
            if (jobColorMode == ColorMode.Auto)
            {
                return ColorFinishingCode.Automatic;
            }

            if (jobColorMode == ColorMode.Color)
            {
                return ColorFinishingCode.Color;
            }

            return ColorFinishingCode.BW;
        }

        /// <summary>
        /// Order matters: the token is cancelled so the worker and any dialog wait end, the worker
        /// is awaited, and only then is the HTTP client disposed, so the worker's requests never
        /// run on a disposed client.
        /// </summary>
        protected override void DisposeManaged()
        {
            this.logger.Debug("Stopping direct print queue...");
            this.cancellation.Cancel();
            Task.WaitAll(this.directPrintJobQueueWorker);
            this.httpClient.Dispose();
            this.logger.Debug("Stopped direct print queue.");
        }

        /// <summary>
        /// Handler that uses the system proxy and sets proxy credentials per request.
        /// </summary>
        private sealed class RequestHandler : HttpClientHandler
        {
            private readonly IProxyCredentialProvider proxyCredentialProvider;

            public RequestHandler(IProxyCredentialProvider proxyCredentialProvider)
            {
                this.Proxy = WebRequest.GetSystemWebProxy();
                this.proxyCredentialProvider = proxyCredentialProvider;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Looks up the proxy the system uses for this request's URI and sets that proxy's
                // credentials from the provider before sending, so each destination can get its
                // own credentials.
                var proxyUri = this.Proxy.GetProxy(request.RequestUri);
                this.Proxy.Credentials = this.proxyCredentialProvider.GetCredentials(proxyUri);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
