/*
 * Runs the optional location-selection step and turns its asynchronous outcome into one status.
 * TrySelectLocationIfNecessaryAsync sets the shared locationSelectionStatus field to Pending,
 * opens the dialog and polls the field. LocationSelectionWindowCallback and the two event handlers
 * are what move the field to Aborted, Failure or Success. The handlers are subscribed only after a
 * location is chosen, and whichever fires first unsubscribes both, so that handler alone decides
 * the result. The wait method is expected to start before the callback arrives.
 */
using NLog;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.SmartClient.Shared.Logic.Peer;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.Utility.System;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.LocationSelection.Internal;

internal sealed class LocationSelectionService : ILocationSelectionService
{
    private readonly IRegistrationConfiguration registrationConfiguration;
    private readonly IPeerRegistrationService peerRegistrationService;
    private readonly IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration;
    private readonly IDialogs dialogs;
    private readonly ILogger logger;

    /// <summary>
    /// Shared between the polling loop and the callbacks. Pending means the dialog is still open;
    /// any other value ends the wait.
    /// </summary>
    private LocationSelectionStatus locationSelectionStatus;

    public LocationSelectionService(
        IRegistrationConfiguration registrationConfiguration,
        IPeerRegistrationService peerRegistrationService,
        IUniversalOutputQueueIppConfiguration universalOutputQueueIppConfiguration,
        IDialogs dialogs,
        ILogger logger)
    {
        registrationConfiguration.ThrowIfNull(nameof(registrationConfiguration));
        peerRegistrationService.ThrowIfNull(nameof(peerRegistrationService));
        universalOutputQueueIppConfiguration.ThrowIfNull(nameof(universalOutputQueueIppConfiguration));
        dialogs.ThrowIfNull(nameof(dialogs));
        logger.ThrowIfNull(nameof(logger));

        this.registrationConfiguration = registrationConfiguration;
        this.peerRegistrationService = peerRegistrationService;
        this.universalOutputQueueIppConfiguration = universalOutputQueueIppConfiguration;
        this.dialogs = dialogs;
        this.logger = logger;
    }

    public async Task<LocationSelectionStatus> TrySelectLocationIfNecessaryAsync(CancellationToken cancellationToken)
    {
        // With the popup disabled, no dialog is shown and the step counts as succeeded at once.
        if (!registrationConfiguration.ShowLocationPopup)
        {
            return LocationSelectionStatus.Success;
        }

        locationSelectionStatus = LocationSelectionStatus.Pending;

        dialogs.ShowLocationSelectionDialog();

        // The field is checked every 100 ms. If the token is canceled, Task.Delay throws, and the
        // exception leaves this method with the field still Pending.
        while (locationSelectionStatus == LocationSelectionStatus.Pending)
        {
            await Task.Delay(100, cancellationToken);
        }

        return locationSelectionStatus;
    }

    // This is called externally after selecting or canceling the concrete location selection service with a callback.
    public async void LocationSelectionWindowCallback(bool hasSelectedLocation, string locationId)
    {
        // A call while not Pending still proceeds; the mismatch is only logged.
        if (locationSelectionStatus != LocationSelectionStatus.Pending)
        {
            logger.Error("Unexpected state: Program execution resumed while waiting for user interaction.");
        }

        if (hasSelectedLocation)
        {
            // The handlers are subscribed before UpdateLocationAsync so that an event raised
            // during the update is not missed. The handlers, not this method, set the final
            // status.
            peerRegistrationService.RegistrationFailed += PeerRegistrationServiceOnRegistrationFailed;
            universalOutputQueueIppConfiguration.ConfigurationChanged += UniversalOutputQueueIppConfigurationOnConfigurationChanged;

            await peerRegistrationService.UpdateLocationAsync(locationId);
        }
        else
        {
            // Canceling the dialog ends the wait with Aborted, without contacting the registration
            // service.
            locationSelectionStatus = LocationSelectionStatus.Aborted;
        }
    }

    private void PeerRegistrationServiceOnRegistrationFailed(IPeerRegistrationService sender, EventArgs args)
    {
        // Removing both handlers stops a later ConfigurationChanged event from overwriting
        // Failure.
        peerRegistrationService.RegistrationFailed -= PeerRegistrationServiceOnRegistrationFailed;
        universalOutputQueueIppConfiguration.ConfigurationChanged -= UniversalOutputQueueIppConfigurationOnConfigurationChanged;

        locationSelectionStatus = LocationSelectionStatus.Failure;
    }

    private void UniversalOutputQueueIppConfigurationOnConfigurationChanged(object sender, EventArgs args)
    {
        peerRegistrationService.RegistrationFailed -= PeerRegistrationServiceOnRegistrationFailed;
        universalOutputQueueIppConfiguration.ConfigurationChanged -= UniversalOutputQueueIppConfigurationOnConfigurationChanged;

        // Printers is read only for its check. An InvalidIppConfigurationException from it turns
        // the outcome into Failure and shows an alert. Other exceptions are not caught here.
        try
        {
            // Judge config consistent
            _ = universalOutputQueueIppConfiguration.Printers;
            locationSelectionStatus = LocationSelectionStatus.Success;
        }
        catch (InvalidIppConfigurationException exception)
        {
            logger.Error(exception, "Processing failed due to invalid IPP configuration.");
            dialogs.ShowAlert(
                UniFlowOnlineSubmissionService.Title,
                UniFlowOnlineSubmissionService.InvalidIppConfiguration);

            locationSelectionStatus = LocationSelectionStatus.Failure;
        }
    }
}
