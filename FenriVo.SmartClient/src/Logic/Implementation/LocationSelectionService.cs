/*
 * Asks the user to pick a location when the peer manager says a popup is needed, and reports
 * whether a location was chosen. TrySelectLocationIfNecessaryAsync opens the dialog and then polls
 * a shared flag every 100 ms until LocationSelectionWindowCallback clears it; the callback also
 * records whether a choice was made. When a location is chosen, the flag is cleared only inside
 * the action handed to ResumeAfterChanged. That action then reads the printer list so that an
 * invalid IPP configuration shows up as an alert.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Data.Configuration;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using Resources;
using FenriVo.SmartClient.ViewModel.Abstraction;
using NLog;

namespace FenriVo.SmartClient.Logic.Implementation;

internal sealed class LocationSelectionService : ILocationSelectionService
{
    private readonly IPeerManager peerManager;
    private readonly IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration;
    private readonly IDialogs dialogs;
    private readonly ILogger logger;

    private bool isWindowShowing;
    private bool hasSelectedLocation;

    public LocationSelectionService(IPeerManager peerManager,
                                    IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration,
                                    IDialogs dialogs,
                                    ILogger logger)
    {
        ObjectExtensions.ThrowIfNull(peerManager, nameof(peerManager));
        ObjectExtensions.ThrowIfNull(universalOutputQueueIppConfiguration, nameof(universalOutputQueueIppConfiguration));
        ObjectExtensions.ThrowIfNull(dialogs, nameof(dialogs));
        ObjectExtensions.ThrowIfNull(logger, nameof(logger));

        this.peerManager = peerManager;
        this.universalOutputQueueIppConfiguration = universalOutputQueueIppConfiguration;
        this.dialogs = dialogs;
        this.logger = logger;
    }

    public async Task<bool> TrySelectLocationIfNecessaryAsync(CancellationToken cancellationToken)
    {
        if (!peerManager.GetShowLocationPopup())
        {
            // When no popup is needed this counts as success, so callers go on as if a location
            // were already set.
            return true;
        }

        // Reset so that a result from an earlier run cannot leak into this one; only the callback
        // sets it to true.
        hasSelectedLocation = false;
        await ShowLocationSelectionWindowAsync(cancellationToken);

        return hasSelectedLocation;
    }

    private async Task ShowLocationSelectionWindowAsync(CancellationToken cancellationToken)
    {
        isWindowShowing = true;

        dialogs.ShowLocationSelectionDialog();

        while (isWindowShowing)
        {
            // A cancelled token makes Task.Delay throw, so cancellation ends the wait with an
            // exception rather than a false result.
            await Task.Delay(100, cancellationToken);
        }
    }

    public void LocationSelectionWindowCallback(bool hasSelectedLocation, string locationId)
    {
        if (!isWindowShowing)
        {
            // This is only logged; the callback still records the result and carries on as normal.
            logger.Error("Unexpected state: Program execution resumed while waiting for user interaction.");
        }

        this.hasSelectedLocation = hasSelectedLocation;

        if (hasSelectedLocation)
        {
            universalOutputQueueIppConfiguration.ResumeAfterChanged(() =>
            {
                // Cleared before validation, so the waiting caller may resume while the alert
                // below is still showing.
                isWindowShowing = false;

                try
                {
                    // We are not interested in the result, but we need to make sure that the configuration is valid.
                    _ = universalOutputQueueIppConfiguration.Printers;
                }
                catch (InvalidIppConfigurationException exception)
                {
                    logger.Error(exception, "Processing failed due to invalid IPP configuration.");
                    dialogs.ShowAlert(UniFlowOnlineSubmissionService.Title, UniFlowOnlineSubmissionService.InvalidIppConfiguration);
                }
            });

            peerManager.UpdateLocation(locationId);
        }
        else
        {
            isWindowShowing = false;
        }
    }
}
