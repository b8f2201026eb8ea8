/*
 * Accepts print jobs, queues only those requested by the current Windows user, and processes them
 * one at a time on JobQueue's background loop. For each job it first confirms a user id with the
 * peer authorization service, then makes sure a location is selected, possibly by prompting. Only
 * then does it get a handler from the factory to submit the job. Disposal cancels the shared token
 * and blocks until the queue loop has ended.
 */
using Newtonsoft.Json;
using NLog;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Data.Configuration;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Infrastructure.System.Threading;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction.SubmissionHandlers;
using FenriVo.SmartClient.ViewModel.Abstraction;
using FenriVo.Utility.System;
using System;
using System.Threading;
using System.Threading.Tasks;
using Resources;

namespace FenriVo.SmartClient.Logic.Implementation
{
    internal sealed class PrintJobSubmissionService : ManagedResource, ISubmissionService
    {
        private readonly ILocationSelectionService locationSelectionService;
        private readonly IPeerAuthorizationService peerAuthorizationService;
        private readonly ISubmissionHandlerFactory submissionHandlerFactory;
        private readonly IDialogs dialogs;
        private readonly ILogger logger;
        private readonly JobQueue printJobQueue;
        /// <summary>
        /// This single source stops the queue loop and every in-flight user, location and
        /// submission step.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        public PrintJobSubmissionService(ILocationSelectionService locationSelectionService, IPeerAuthorizationService peerAuthorizationService, ISubmissionHandlerFactory submissionHandlerFactory, IDialogs dialogs, ILogger logger)
        {
            locationSelectionService.ThrowIfNull(nameof(locationSelectionService));
            peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));
            submissionHandlerFactory.ThrowIfNull(nameof(submissionHandlerFactory));
            dialogs.ThrowIfNull(nameof(dialogs));
            logger.ThrowIfNull(nameof(logger));

            printJobQueue = new JobQueue(ProcessJobAsync, cancellation.Token);
            this.locationSelectionService = locationSelectionService;
            this.peerAuthorizationService = peerAuthorizationService;
            this.submissionHandlerFactory = submissionHandlerFactory;
            this.dialogs = dialogs;
            this.logger = logger;
        }

        public Task SubmitAsync(IJob job)
        {
            job.ThrowIfNull(nameof(job));

            // Ordinal string comparison with the Windows user name; jobs from anyone else are
            // logged and dropped.
            if (job.RequestingUser.Value.WithoutLanguage == Environment.UserName)
            {
                // This only warns and still enqueues; the loop may not have started yet because
                // JobQueue yields before setting the flag.
                if ( ! printJobQueue.IsListening)
                {
                    logger.Warn($"The print job queue is not listening");
                }

                printJobQueue.Submit(job);
            }
            else
            {
                logger.Warn($"The print job: \"{job.JobName}\" was not enqueued because the Environment UserName {Environment.UserName} did not match the Request UserName {job.RequestingUser.Value.WithoutLanguage}.");
            }

            // Completes at once; processing happens later on the queue loop.
            return Task.CompletedTask;
        }

        private async Task ProcessJobAsync(IJob job)
        {
            try
            {
                // Without a user the job is dropped; the reason is logged in EnsureHasUserAsync.
                if (!await EnsureHasUserAsync())
                {
                    return;
                }

                // If no location is selected, the job is skipped with no message here.
                if (await locationSelectionService.TrySelectLocationIfNecessaryAsync(cancellation.Token))
                {
                    // A new handler is requested for each job.
                    var handler = submissionHandlerFactory.Get(cancellation.Token);
                    await handler.SubmitAsync(job);
                }
            }
            catch (InvalidIppConfigurationException e)
            {
                logger.Error(e, $"Processing of the job {job?.Id?.Value} failed due to invalid IPP configuration.");
                dialogs.ShowAlert(UniFlowOnlineSubmissionService.Title, UniFlowOnlineSubmissionService.InvalidIppConfiguration);
            }
            catch (Exception e)
            {
                logger.Error(e, $"Processing of the job {job?.Id?.Value} failed: {e.Message}.");
            }
        }

        private async Task<bool> EnsureHasUserAsync()
        {
            try
            {
                // The user id is discarded; the call only checks that a user exists.
                await peerAuthorizationService.GetUserIdAsync(cancellation.Token);
                return true;
            }
            catch (UserNotFoundException e)
            {
                logger.Error("Trying to print, but got no user id.", e);
                return false;
            }
        }

        protected override void DisposeManaged()
        {
            logger.Debug("Stopping direct print queue...");

            // Cancelling first makes the loop's delay throw, so the wait below can finish.
            cancellation.Cancel();
            try
            {
                // Blocks the disposing thread until the listener task has finished.
                WithoutSynchronizationContext.AwaitSynchronously(printJobQueue.WaitForCancellationCompletionAsync);
            }
            catch (OperationCanceledException)
            {
                /* Ignored */
            }

            logger.Debug("Stopped direct print queue.");
        }
    }
}
