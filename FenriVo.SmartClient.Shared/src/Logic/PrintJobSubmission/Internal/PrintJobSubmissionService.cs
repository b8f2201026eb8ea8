/*
 * Accepts print jobs, keeps only those whose requesting user matches the signed-in OS user, and
 * puts them on an in-memory job queue. A separate long-running call waits until the peer
 * registration is complete, then listens on that queue and hands each job to a processing handler.
 * For each job the handler builds a new workflow, public-print or regular depending on
 * configuration, and runs it. Failures and cancellations are logged there instead of being thrown.
 * SubmitAsync may run before StartQueueAsync; in that case it logs a warning but still submits the
 * job.
 */
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.IppJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.MailboxJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.ZeroTrustJobSubmission;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.LocationSelection;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.Utility.System;
using IIppJobSubmissionService = FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.IppJobSubmission.IIppJobSubmissionService;
using ISubmissionService = FenriVo.Ipp.Logic.ISubmissionService;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

/// <summary>
/// Implements both submission interfaces with the same SubmitAsync, so either kind of caller feeds
/// the same queue.
/// </summary>
internal sealed class PrintJobSubmissionService : IPrintJobSubmissionService, ISubmissionService
{
    private readonly IGlobalConfiguration globalConfiguration;
    private readonly IPeerRegistrationService peerRegistrationService;
    private readonly IPeerAuthorizationService peerAuthorizationService;
    private readonly ILocationSelectionService locationSelectionService;
    private readonly IDeviceSelectionWindowService deviceSelectionWindowService;
    private readonly ISecurePrintJobSubmissionService securePrintJobSubmissionService;
    private readonly IIppJobSubmissionService ippJobSubmissionService;
    private readonly IMailboxJobSubmissionService mailboxJobSubmissionService;
    private readonly IZeroTrustJobSubmissionService zeroTrustJobSubmissionService;
    private readonly IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration;
    private readonly IEmergencyModeService emergencyModeService;
    private readonly IEmergencyModeConfiguration emergencyModeConfiguration;
    private readonly IDialogs dialogs;
    private readonly NLog.ILogger logger;
    /// <summary>
    /// Created once in the constructor and shared: SubmitAsync writes jobs to it and
    /// StartQueueAsync reads them.
    /// </summary>
    private readonly JobQueue printJobQueue;

    public PrintJobSubmissionService(IGlobalConfiguration globalConfiguration, IPeerRegistrationService peerRegistrationService, IPeerAuthorizationService peerAuthorizationService, ILocationSelectionService locationSelectionService, IDeviceSelectionWindowService deviceSelectionWindowService, ISecurePrintJobSubmissionService securePrintJobSubmissionService, IIppJobSubmissionService ippJobSubmissionService, IMailboxJobSubmissionService mailboxJobSubmissionService, IZeroTrustJobSubmissionService zeroTrustJobSubmissionService, IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration, IEmergencyModeService emergencyModeService, IEmergencyModeConfiguration emergencyModeConfiguration, IDialogs dialogs, NLog.ILogger logger)
    {
        // The null checks run before any field is assigned, so a null argument throws and no
        // partly built instance is produced.
        globalConfiguration.ThrowIfNull();
        peerAuthorizationService.ThrowIfNull();
        locationSelectionService.ThrowIfNull();
        deviceSelectionWindowService.ThrowIfNull();
        securePrintJobSubmissionService.ThrowIfNull();
        ippJobSubmissionService.ThrowIfNull();
        mailboxJobSubmissionService.ThrowIfNull();
        zeroTrustJobSubmissionService.ThrowIfNull();
        universalOutputQueueIppConfiguration.ThrowIfNull();
        emergencyModeService.ThrowIfNull();
        emergencyModeConfiguration.ThrowIfNull();
        dialogs.ThrowIfNull();
        logger.ThrowIfNull();

        this.globalConfiguration = globalConfiguration;
        this.peerRegistrationService = peerRegistrationService;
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

        printJobQueue = new JobQueue();
    }

    /// <summary>
    /// Returns an already completed task, because the job is only enqueued here and the actual
    /// processing happens later in ProcessJobAsync.
    /// </summary>
    public Task SubmitAsync(IJob job)
    {
        job.ThrowIfNull();

        // The requesting user, without its language part, must equal Environment.UserName. For
        // example, a job from "bob" submitted while "alice" is logged on is not queued.
        if (job.RequestingUser.Value.WithoutLanguage == Environment.UserName)
        {
            // A queue that is not listening only produces a warning; the job is still submitted.
            if (!printJobQueue.IsListening)
            {
                logger.Warn("The print job queue is not listening");
            }

            printJobQueue.Submit(job);
            logger.Debug($"Job {job.ToHumanReadableIdentifier()} has been submitted to the queue.");
        }
        else
        {
            // A rejected job is dropped with only this warning, and the caller still gets a
            // completed task and no error.
            logger.Warn($"Job {job.ToHumanReadableIdentifier()} was not enqueued because the Environment UserName {Environment.UserName} did not match the Request UserName {job.RequestingUser.Value.WithoutLanguage}.");
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Finishes only when listening stops, so the task it returns lasts for the life of the queue.
    /// </summary>
    public async Task StartQueueAsync(CancellationToken cancellationToken)
    {
        // Registration is checked only before listening begins, so jobs submitted earlier wait in
        // the queue until registration succeeds.
        if (!peerRegistrationService.RegistrationStatus.IsComplete())
        {
            logger.Info("Delaying print queue start until SmartClient is registered.");
            await peerRegistrationService.NextRegistrationSucceededAsync(cancellationToken);
        }

        logger.Debug("Starting direct print queue...");
        // ProcessJobAsync is passed in as the handler for each dequeued job; the next log line is
        // reached only if listening ends without throwing.
        await printJobQueue.StartListenAsync(ProcessJobAsync, cancellationToken);
        logger.Debug("Direct print queue stopped successfully.");
    }

    /// <summary>
    /// Called by the queue once for each job it takes off, with the cancellation token given to
    /// StartQueueAsync.
    /// </summary>
    private async Task ProcessJobAsync(IJob job, CancellationToken cancellationToken)
    {
        job.ThrowIfNull();

        // UsePublicPrintMode is read again for every job, so a configuration change affects the
        // next job processed. Building a new workflow each time means no workflow state carries
        // over from one job to the next. The public workflow needs only device selection and
        // secure submission.
        IPrintJobSubmissionWorkflow workflow = globalConfiguration.UsePublicPrintMode ? new PublicPrintJobSubmissionWorkflow(deviceSelectionWindowService, securePrintJobSubmissionService) : new PrintJobSubmissionWorkflow(peerAuthorizationService, locationSelectionService, deviceSelectionWindowService, securePrintJobSubmissionService, ippJobSubmissionService, mailboxJobSubmissionService, zeroTrustJobSubmissionService, universalOutputQueueIppConfiguration, emergencyModeService, emergencyModeConfiguration, dialogs, logger);

        // The workflow is created before this try block, so an exception from its constructor is
        // not caught here and goes back to the queue.
        try
        {
            logger.Debug($"Job {job.ToHumanReadableIdentifier()} has started processing.");
            await workflow.StartWorkflowAsync(job, cancellationToken);
            logger.Debug($"Job {job.ToHumanReadableIdentifier()} has finished processing.");
        }
        catch (OperationCanceledException exception)
        {
            // A cancelled job is logged at debug level, not as an error.
            logger.Debug(exception, $"Job {job.ToHumanReadableIdentifier()} has been cancelled.");
        }
        catch (Exception exception)
        {
            // Any other exception is logged together with its message and then swallowed, so it
            // does not propagate out of the handler.
            logger.Error(exception, $"Job {job.ToHumanReadableIdentifier()} failed to process: {exception.Message}.");
        }
    }
}
