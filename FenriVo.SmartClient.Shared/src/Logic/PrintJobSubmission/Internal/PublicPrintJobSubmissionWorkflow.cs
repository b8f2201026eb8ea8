using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

/// <summary>
/// Drives the public print flow: asks for a user identifier, submits the job and shows one outcome
/// message before returning.
/// </summary>
internal class PublicPrintJobSubmissionWorkflow : IPrintJobSubmissionWorkflow
{
    private readonly IDeviceSelectionWindowService deviceSelectionWindowService;
    private readonly ISecurePrintJobSubmissionService securePrintJobSubmissionService;

    public PublicPrintJobSubmissionWorkflow(IDeviceSelectionWindowService deviceSelectionWindowService,
        ISecurePrintJobSubmissionService securePrintJobSubmissionService)
    {
        this.deviceSelectionWindowService = deviceSelectionWindowService;
        this.securePrintJobSubmissionService = securePrintJobSubmissionService;
    }

    /// <summary>
    /// A null identifier from the input window means the user cancelled, so the workflow returns
    /// without submitting anything.
    /// </summary>
    public async Task StartWorkflowAsync(IJob job, CancellationToken cancellationToken)
    {
        job.ThrowIfNull(nameof(job));
        cancellationToken.ThrowIfCancellationRequested();

        // Show window to input identifier of public print user
        var userIdentifier = await deviceSelectionWindowService.ShowInputWindowAsync(job,
            InputWindowState.EnterPublicPrintUser, string.Empty, cancellationToken);
        // Repeat while not cancelled
        while (userIdentifier != null)
        {
            // Only an unresolved identifier loops back for another attempt; every other handled
            // failure shows a message and ends the workflow.
            try
            {
                // Submit print job
                await securePrintJobSubmissionService.SubmitPublicPrintJobAsync(job,
                    new PublicPrintJobUserIdentifier(userIdentifier), cancellationToken);
                // Show submission complete message window but do not await result
                var messageWindowActionTask = deviceSelectionWindowService.ShowMessageWindowAsync(job,
                    MessageWindowState.SubmissionComplete, cancellationToken);
                // Wait 5 seconds
                await Task.Delay(TimeSpan.FromSeconds(5), cancellationToken);
                // Close message window
                deviceSelectionWindowService.CancelMessageWindow();
                // Await message window result
                await messageWindowActionTask;
                // Leaves the loop after success, because the identifier is non-null here and the
                // loop would otherwise submit again.
                break;
            }
            catch (UserIdentifierNotResolvedException)
            {
                // Show window to input identifier of public print user again with warning
                userIdentifier = await deviceSelectionWindowService.ShowInputWindowAsync(job,
                    InputWindowState.FailedToResolvePublicPrintUser, userIdentifier, cancellationToken);
            }
            catch (UserNotLicensedException)
            {
                // Show user not licensed message window
                await deviceSelectionWindowService.ShowMessageWindowAsync(job, MessageWindowState.UserNotLicensed,
                    cancellationToken);
                // Unlicensed users cannot succeed by retrying, so the workflow ends after the
                // message.
                break;
            }
            catch (PrintJobTooLargeException)
            {
                // Show print job too large message window
                await deviceSelectionWindowService.ShowMessageWindowAsync(job, MessageWindowState.PrintJobTooLarge,
                    cancellationToken);
                break;
            }
            catch (PrintJobSubmissionFailedException)
            {
                // Show print job submission failed message window
                await deviceSelectionWindowService.ShowMessageWindowAsync(job, MessageWindowState.SubmissionFailed,
                    cancellationToken);
                break;
            }
        }
    }
}
