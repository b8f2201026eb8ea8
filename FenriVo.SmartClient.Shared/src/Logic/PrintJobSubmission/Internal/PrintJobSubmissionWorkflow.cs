/*
 * Takes a print job through a user check and location selection, then sends it either through the
 * universal output queue (user-chosen IPP or zero-trust printers) or as a secure print upload.
 * Secure print uploads race a 25-second timer that offers the user the fallback path. Failed
 * uploads, emergency mode or an explicit choice route the job to emergency PDF mailbox printers,
 * or to a retry-only prompt when those cannot be used. The selection loops re-show the device
 * window with a DeviceSelectionState that tells the user why the last attempt failed. Cancelling a
 * window ends the workflow with OperationCanceledException.
 */
using System;
using System.Collections.Immutable;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.IppJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.MailboxJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.ZeroTrustJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.LocationSelection;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.Utility.System;
using static FenriVo.SmartClient.Shared.Resources;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal
{
    internal sealed class PrintJobSubmissionWorkflow : IPrintJobSubmissionWorkflow
    {
        /// <summary>
        /// How long a secure print upload may run before the delayed-submission window appears;
        /// HandleDelayedSubmitAsync awaits this value on the race's linked token.
        /// </summary>
        private static readonly SpoolFileUploadTimeout SpoolFileUploadTimeout = new(TimeSpan.FromSeconds(25));

        /// <summary>
        /// How long the delayed-submission window waits for an answer before it is closed and
        /// treated as Continue.
        /// </summary>
        private static readonly TimeSpan NotificationWindowAutoTimeout = TimeSpan.FromSeconds(60);

        private readonly IPeerAuthorizationService peerAuthorizationService;

        private readonly ILocationSelectionService locationSelectionService;

        private readonly IDeviceSelectionWindowService deviceSelectionWindowService;

        private readonly ISecurePrintJobSubmissionService securePrintJobSubmissionService;

        private readonly IIppJobSubmissionService ippJobSubmissionService;

        private readonly IMailboxJobSubmissionService mailboxJobSubmissionService;

        private readonly IZeroTrustJobSubmissionService zeroTrustJobSubmissionService;

        /// <summary>
        /// Also supplies MaximumRequestPayloadLength and the zero-trust flag, which the secure
        /// print and emergency paths read as well.
        /// </summary>
        private readonly IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration;

        private readonly IEmergencyModeService emergencyModeService;

        private readonly IEmergencyModeConfiguration emergencyModeConfiguration;

        private readonly IDialogs dialogs;

        private readonly NLog.ILogger logger;

        /// <summary>
        /// Any null argument throws through ThrowIfNull before a field is assigned.
        /// </summary>
        public PrintJobSubmissionWorkflow(IPeerAuthorizationService peerAuthorizationService, ILocationSelectionService locationSelectionService, IDeviceSelectionWindowService deviceSelectionWindowService, ISecurePrintJobSubmissionService securePrintJobSubmissionService, IIppJobSubmissionService ippJobSubmissionService, IMailboxJobSubmissionService mailboxJobSubmissionService, IZeroTrustJobSubmissionService zeroTrustJobSubmissionService, IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration, IEmergencyModeService emergencyModeService, IEmergencyModeConfiguration emergencyModeConfiguration, IDialogs dialogs, ILogger logger)
        {
            peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));
            locationSelectionService.ThrowIfNull(nameof(locationSelectionService));
            deviceSelectionWindowService.ThrowIfNull(nameof(deviceSelectionWindowService));
            securePrintJobSubmissionService.ThrowIfNull(nameof(securePrintJobSubmissionService));
            ippJobSubmissionService.ThrowIfNull(nameof(ippJobSubmissionService));
            mailboxJobSubmissionService.ThrowIfNull(nameof(mailboxJobSubmissionService));
            zeroTrustJobSubmissionService.ThrowIfNull(nameof(zeroTrustJobSubmissionService));
            universalOutputQueueIppConfiguration.ThrowIfNull(nameof(universalOutputQueueIppConfiguration));
            emergencyModeService.ThrowIfNull(nameof(emergencyModeService));
            emergencyModeConfiguration.ThrowIfNull(nameof(emergencyModeConfiguration));
            dialogs.ThrowIfNull(nameof(dialogs));
            logger.ThrowIfNull(nameof(logger));
            this.peerAuthorizationService = peerAuthorizationService;
            this.locationSelectionService = locationSelectionService;
            this.deviceSelectionWindowService = deviceSelectionWindowService;
            this.securePrintJobSubmissionService = securePrintJobSubmissionService;
            this.ippJobSubmissionService = ippJobSubmissionService;
            this.mailboxJobSubmissionService = mailboxJobSubmissionService;
            this.zeroTrustJobSubmissionService = zeroTrustJobSubmissionService;
            this.universalOutputQueueIppConfiguration = universalOutputQueueIppConfiguration;
            this.emergencyModeService = emergencyModeService;
            this.emergencyModeConfiguration = emergencyModeConfiguration;
            this.dialogs = dialogs;
            this.logger = logger;
        }

        /// <summary>
        /// The user and location checks run before any submission; a WorkflowException from either
        /// ends the workflow with nothing sent.
        /// </summary>
        public async Task StartWorkflowAsync(IJob job, CancellationToken cancellationToken)
        {
            job.ThrowIfNull(nameof(job));
            cancellationToken.ThrowIfCancellationRequested();
            await EnsureHasUserAsync(cancellationToken);
            await EnsureHasLocationAsync(job, cancellationToken);
            // This flag only picks the entry path: the universal queue path can still reach secure
            // printing through the SecurePrint action or a conversion prompt.
            if (universalOutputQueueIppConfiguration.IsUniversalOutputQueueEnabled)
            {
                await SubmitUniversalOutputQueuePrintJobAsync(job, cancellationToken);
            }
            else
            {
                await SubmitSecurePrintJobAsync(job, cancellationToken);
            }
        }

        /// <summary>
        /// The returned user id is discarded; the call only proves one exists. Only
        /// UserNotFoundException is wrapped, and any other exception propagates unchanged.
        /// </summary>
        private async Task EnsureHasUserAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                await peerAuthorizationService.GetUserIdAsync(cancellationToken);
            }
            catch (UserNotFoundException ex)
            {
                throw new WorkflowException("Trying to print, but got no user id.", ex);
            }
        }

        private async Task EnsureHasLocationAsync(IJob job, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Statuses other than Aborted and Failure fall through and the workflow continues.
            switch (await locationSelectionService.TrySelectLocationIfNecessaryAsync(cancellationToken))
            {
                case LocationSelectionStatus.Aborted:
                    throw new WorkflowException("User aborted location selection.");
                case LocationSelectionStatus.Failure:
                    // The message window is shown before the throw so the user sees why printing
                    // stopped.
                    await deviceSelectionWindowService.ShowMessageWindowAsync(job, MessageWindowState.UnableToApplyLocation, cancellationToken);
                    throw new WorkflowException("Location selection failed to complete.");
            }
        }

        private async Task SubmitSecurePrintJobAsync(IJob job, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // In emergency mode the upload is skipped entirely.
            if (emergencyModeService.IsEmergencyMode)
            {
                await SubmitEmergencyPrintJobAsync(job, cancellationToken);
                return;
            }
            // The length is cast to ulong to compare with the configured limit. For example, a
            // 30,000,000-byte file against a 20,000,000 limit shows the alert and returns
            // normally, so StartWorkflowAsync completes without an error.
            if ((ulong)job.Document.File.Length > universalOutputQueueIppConfiguration.MaximumRequestPayloadLength)
            {
                dialogs.ShowAlert(UniFlowOnlineSubmissionService.PrintError, UniFlowOnlineSubmissionService.DocumentTooLargeError);
                return;
            }
            // Linking lets the race cancel both of its tasks without cancelling the caller's
            // token.
            CancellationTokenSource linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            try
            {
                Task submitJobTask = SubmitJobAsync();
                Task handleDelayTask = HandleDelayedSubmitAsync();
                // The race ends when the upload finishes or the delay handler throws. In the
                // Continue case the delay handler does not return by itself, because it waits on
                // an infinite delay.
                await Task.WhenAny(submitJobTask, handleDelayTask);
                // Cancelling stops whichever task is still running. If the upload won, the pending
                // timer or open window is cancelled and HandleDelayedSubmitAsync swallows the
                // OperationCanceledException.
                await linkedCancellation.CancelAsync();
                // The delay task is awaited first, so a SecurePrintJobSubmissionException from the
                // user's Cancel choice reaches the catch before the cancelled upload does.
                await handleDelayTask;
                await submitJobTask;
            }
            catch (Exception exception)
            {
                // Every exception lands here, including an OperationCanceledException. If the
                // caller's own token was cancelled, SubmitEmergencyPrintJobAsync throws again at
                // its first check.
                this.logger.Info(exception, "While waiting for secure print job submission to complete, received error '" + exception.Message + "'.");
                await SubmitEmergencyPrintJobAsync(job, cancellationToken);
            }
            async Task SubmitJobAsync()
            {
                await securePrintJobSubmissionService.SubmitAsync(job, linkedCancellation.Token);
            }
            // Only cancellation is swallowed, so a finished upload leaves this task completed
            // quietly while the user's Cancel choice still propagates.
            async Task HandleDelayedSubmitAsync()
            {
                try
                {
                    await Task.Delay(SpoolFileUploadTimeout.Value, linkedCancellation.Token);
                    await HandleDelayedPrintJobAsync(job, linkedCancellation.Token);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Runs only after the upload has taken longer than SpoolFileUploadTimeout. The token is
        /// the race's linked token, so the upload finishing cancels whatever this method is waiting
        /// on.
        /// </summary>
        private async Task HandleDelayedPrintJobAsync(IJob job, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            logger.Info("Job " + job.ToHumanReadableIdentifier() + ": submission to the Secure Print upload endpoint is delayed. Offering offline mode to the user.");
            MessageWindowAction messageWindowAction = await ShowDelayedMessageWindowAsync();
            switch (messageWindowAction)
            {
                case MessageWindowAction.Cancel: // the window's "send to device" button: convert to offline mode
                    // The throw leaves the race in SubmitSecurePrintJobAsync, whose catch sends
                    // this job to the emergency path.
                    emergencyModeService.EnableTemporaryEmergencyMode();
                    throw new SecurePrintJobSubmissionException("Secure print job submission has been canceled by the user.");
                case MessageWindowAction.Continue:
                    // Parks until the upload finishes and the linked token is cancelled, so
                    // choosing Continue leaves the outcome to the upload.
                    await Task.Delay(Timeout.Infinite, cancellationToken);
                    break;
            }
            // The window closes itself after 60 seconds. A timeout or outer cancellation closes it
            // through CancelMessageWindow and counts as Continue. After an outer cancellation, the
            // infinite delay above then throws at once.
            async Task<MessageWindowAction> ShowDelayedMessageWindowAsync()
            {
                CancellationTokenSource linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                linkedCancellation.CancelAfter(NotificationWindowAutoTimeout);
                try
                {
                    return await deviceSelectionWindowService.ShowMessageWindowAsync(job, MessageWindowState.SecurePrintJobDelayed, linkedCancellation.Token);
                }
                catch (OperationCanceledException)
                {
                    deviceSelectionWindowService.CancelMessageWindow();
                    return MessageWindowAction.Continue;
                }
            }
        }

        /// <summary>
        /// Loops over the device selection window until a direct print succeeds, the user picks
        /// secure print, or a cancellation escapes.
        /// </summary>
        private async Task SubmitUniversalOutputQueuePrintJobAsync(IJob job, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            ImmutableList<ISelectablePrinter> availableDevices = universalOutputQueueIppConfiguration.Printers.ToImmutableList<ISelectablePrinter>();
            // With no configured printers and the secure print option off there is nothing to
            // offer (0 + 0 == 0), so the user is asked to convert the job to secure print instead.
            if (availableDevices.Count + (universalOutputQueueIppConfiguration.IsSecurePrintOptionEnabled ? 1 : 0) == 0)
            {
                await SubmitAsSecurePrintJobAsync(job, cancellationToken);
                return;
            }
            // The state tells the window why it is shown. It starts as SelectPrinter and is
            // replaced after each failed attempt.
            DeviceSelectionState state = DeviceSelectionState.SelectPrinter;
            IIppPrinter? printer = null;
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The previous printer id is passed so the window can preselect it; the flag
                // before state is true only while no printer has been chosen yet.
                ISelectedAction deviceSelectionAction = await deviceSelectionWindowService.ShowSelectionWindowAsync(job, availableDevices, printer?.Id, universalOutputQueueIppConfiguration.IsSelectionWindowAlwaysShown, universalOutputQueueIppConfiguration.IsSecurePrintOptionEnabled, (printer?.Id) == null, state, cancellationToken);
                switch (deviceSelectionAction.Action)
                {
                    case DeviceSelectionAction.Cancel:
                        throw new OperationCanceledException();
                    case DeviceSelectionAction.SecurePrint:
                        await SubmitSecurePrintJobAsync(job, cancellationToken);
                        return;
                    case DeviceSelectionAction.DirectPrint:
                        break;
                    default:
                        // Any other action re-shows the window with the current state.
                        continue;
                }
                // A non-IPP selection throws outside the try, so it ends the workflow instead of
                // looping.
                printer = (deviceSelectionAction.Printer as IIppPrinter) ?? throw new InvalidOperationException("Selected printer is not an IPP printer.");
                try
                {
                    if (universalOutputQueueIppConfiguration.IsZeroTrustConfigurationEnabled)
                    {
                        await SubmitZeroTrustJobAsync(job, printer, cancellationToken);
                    }
                    else
                    {
                        await SubmitIppJobAsync(job, printer, cancellationToken);
                    }
                    // Success leaves the loop.
                    break;
                }
                catch (IppSubmissionUnsupportedFinishingOptionsException exception)
                {
                    logger.Error(exception, exception.Message);
                    // The next window explains that the chosen printer cannot apply the job's
                    // finishing options.
                    state = DeviceSelectionState.SelectedPrinterDoesNotSupportFinishingOptions;
                }
                catch (ZeroTrustPrinterLockedException exception)
                {
                    logger.Error(exception, exception.Message);
                    state = DeviceSelectionState.SelectedPrinterIsLocked;
                }
                catch (ZeroTrustBlobUploadFailedException exception)
                {
                    logger.Error(exception, exception.Message);
                    // A failed blob upload is not retried on another printer: the user is offered
                    // conversion to secure print, and the loop ends afterwards.
                    await SubmitAsSecurePrintJobAsync(job, cancellationToken);
                    break;
                }
                catch (Exception exception) when (exception is not OperationCanceledException)
                {
                    logger.Error(exception, exception.Message);
                    state = DeviceSelectionState.SelectedPrinterNotReachable;
                }
            }
        }

        private async Task SubmitAsSecurePrintJobAsync(IJob job, CancellationToken cancellationToken)
        {
            if (await deviceSelectionWindowService.ShowMessageWindowAsync(job, MessageWindowState.ConvertToSecurePrintJob, cancellationToken) == MessageWindowAction.Cancel)
            {
                throw new OperationCanceledException();
            }
            await SubmitSecurePrintJobAsync(job, cancellationToken);
        }

        /// <summary>
        /// Translates zero-trust failures into the exception types the selection loop handles.
        /// Connection failures instead prompt the user and retry with the same printer until
        /// success or Cancel.
        /// </summary>
        private async Task SubmitZeroTrustJobAsync(IJob job, IIppPrinter printer, CancellationToken cancellationToken)
        {
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    await zeroTrustJobSubmissionService.SubmitAsync(job, printer, cancellationToken);
                    return;
                }
                catch (UniversalOutputQueuePrintJobBlobUploadException ex)
                {
                    throw new ZeroTrustBlobUploadFailedException("Error during submission: " + ex.Message + ".", ex);
                }
                catch (RemoteServerException respEx) when (respEx.Response.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    throw new ZeroTrustPrinterLockedException("Error during submission: Device reported 409 Conflict.", respEx);
                }
                catch (RemoteServerException ex)
                {
                    throw new ZeroTrustSubmissionException("Error during submission: " + ex.Message, ex);
                }
                catch (HttpRequestException e)
                {
                    logger.Error(e, "Error connecting to remote server:" + e.Message);
                }
                catch (OperationCanceledException ex) when (ex.InnerException is HttpRequestException innerEx)
                {
                    logger.Error(innerEx, "Error connecting to remote server:" + innerEx.Message);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    throw new ZeroTrustSubmissionException("Unexpected error submitting print job: " + ex.Message + ".", ex);
                }
                // Reached only after a logged connection failure; any answer other than Cancel
                // retries the submission.
                if (await deviceSelectionWindowService.ShowMessageWindowAsync(job, MessageWindowState.ZeroTrustServerNotReachable, cancellationToken) == MessageWindowAction.Cancel)
                {
                    throw new OperationCanceledException();
                }
            }
        }

        /// <summary>
        /// Emergency mailbox printing is skipped when zero trust or budgeting is on, or when no
        /// emergency printers exist. The user can then only retry the secure print upload.
        /// </summary>
        private async Task SubmitEmergencyPrintJobAsync(IJob job, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (universalOutputQueueIppConfiguration.IsZeroTrustConfigurationEnabled || emergencyModeConfiguration.IsBudgetingEnabled || emergencyModeConfiguration.Printers.Count == 0)
            {
                await AllowRetrySecurePrintJobSubmissionAsync(job, MessageWindowState.UnableToProcessPrintJob, cancellationToken);
                return;
            }
            // The first window tells the user the secure print server could not be reached.
            DeviceSelectionState state = DeviceSelectionState.SecurePrintServerNotReachable;
            IPdfMailboxPrinter? printer = null;
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // With exactly one emergency printer that has already failed, picking it again is
                // pointless. For example, with one printer "A", the first round has printer null
                // and shows the window; after A fails, printer.Id equals "A" and the retry prompt
                // takes over.
                if (emergencyModeConfiguration.Printers.Count == 1 && emergencyModeConfiguration.Printers[0].Id == printer?.Id)
                {
                    await AllowRetrySecurePrintJobSubmissionAsync(job, MessageWindowState.EmergencyPrinterUnreachable, cancellationToken);
                    return;
                }
                // The window is always shown, with no secure print option and the "no printer
                // chosen" flag off.
                ISelectedAction deviceSelectionAction = await deviceSelectionWindowService.ShowSelectionWindowAsync(job, emergencyModeConfiguration.Printers.ToImmutableList<ISelectablePrinter>(), printer?.Id, true, false, false, state, cancellationToken);
                if (deviceSelectionAction.Action == DeviceSelectionAction.Cancel)
                {
                    throw new OperationCanceledException();
                }
                printer = (deviceSelectionAction.Printer as IPdfMailboxPrinter) ?? throw new InvalidOperationException("Printer selection expected a PDF mailbox printer.");
                try
                {
                    try
                    {
                        await SubmitMailboxPrintJobAsync(job, printer, cancellationToken);
                        break;
                    }
                    catch (MailboxCannotHoldDocumentException)
                    {
                        // Continue sends the job over IPP to the same printer, since an
                        // IPdfMailboxPrinter is accepted as an IIppPrinter. Any other answer falls
                        // out of this catch and re-shows the selection window with the unchanged
                        // state.
                        if (await deviceSelectionWindowService.ShowMessageWindowAsync(job, MessageWindowState.SelectedPrinterCannotHoldDocument, cancellationToken) == MessageWindowAction.Continue)
                        {
                            await SubmitIppJobAsync(job, printer, cancellationToken);
                            break;
                        }
                    }
                }
                catch (Exception exception) when (exception is MailboxSubmissionException || exception is IppSubmissionException)
                {
                    logger.Error(exception, exception.Message);
                    state = DeviceSelectionState.SelectedPrinterNotReachable;
                }
            }
        }

        /// <summary>
        /// Shows the given state first, then uploads directly, without the size check or the delay
        /// race used in SubmitSecurePrintJobAsync. A non-cancellation failure switches the state to
        /// UnableToProcessPrintJob and asks again, until success or Cancel.
        /// </summary>
        private async Task AllowRetrySecurePrintJobSubmissionAsync(IJob job, MessageWindowState state, CancellationToken cancellationToken)
        {
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (await deviceSelectionWindowService.ShowMessageWindowAsync(job, state, cancellationToken) == MessageWindowAction.Cancel)
                {
                    throw new OperationCanceledException();
                }
                try
                {
                    await securePrintJobSubmissionService.SubmitAsync(job, cancellationToken);
                }
                catch (Exception exception) when (!(exception is OperationCanceledException))
                {
                    state = MessageWindowState.UnableToProcessPrintJob;
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Wraps socket, HTTP and unexpected errors in MailboxSubmissionException so
        /// SubmitEmergencyPrintJobAsync can catch them by type; OperationCanceledException and
        /// MailboxSubmissionException pass through the last filter unchanged.
        /// </summary>
        private async Task SubmitMailboxPrintJobAsync(IJob job, IPdfMailboxPrinter printer, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                // A printer without a CpcaMailbox is rejected before any network call, which leads
                // the caller to offer the IPP fallback.
                if (printer.CpcaMailbox == null)
                {
                    throw new MailboxCannotHoldDocumentException();
                }
                await mailboxJobSubmissionService.SubmitAsync(job, printer, cancellationToken);
            }
            catch (SocketException ex)
            {
                throw new MailboxSubmissionException("Error during submission: " + ex.Message, ex);
            }
            catch (HttpRequestException ex)
            {
                throw new MailboxSubmissionException("Error connecting to remote server:" + ex.Message, ex);
            }
            catch (Exception ex) when (ex is not MailboxSubmissionException && !(ex is OperationCanceledException))
            {
                throw new MailboxSubmissionException("Unexpected error submitting print job.", ex);
            }
        }

        /// <summary>
        /// Maps IPP failures to the IppSubmissionException types the callers catch. The
        /// unsupported-finishing-options case gets its own type so the universal queue loop can
        /// show a specific state. Cancellation passes through unwrapped.
        /// </summary>
        private async Task SubmitIppJobAsync(IJob job, IIppPrinter printer, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                await ippJobSubmissionService.SubmitAsync(job, printer, cancellationToken);
            }
            catch (IppJobSubmissionUnsupportedFinishingOptionsException ex)
            {
                throw new IppSubmissionUnsupportedFinishingOptionsException("The IPP finishing options are unsupported by the selected printer.", ex);
            }
            catch (RemoteServerException ex)
            {
                throw new IppSubmissionException($"Error during print job submission: {ex.Message}, HTTP Status Code: {ex.Response.StatusCode}.", ex);
            }
            catch (Exception ex) when (ex is not IppSubmissionException && !(ex is OperationCanceledException))
            {
                throw new IppSubmissionException("Error during print job submission: " + ex.Message + ".", ex);
            }
        }
    }
}
