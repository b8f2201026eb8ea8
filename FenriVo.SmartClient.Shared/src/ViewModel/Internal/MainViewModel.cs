/*
 * Exposes the main window's status flags as Value objects the view binds to: registration status,
 * emergency mode, access token presence and update availability. The constructor seeds each one
 * from its service's current state and then subscribes to that service's change events. Each
 * handler re-reads the state and writes it into the matching Value, so the view follows the
 * services. DisposeManaged removes every subscription the constructor added. ShowStatusCommand
 * only asks IDialogs to open the status view.
 */
using FenriVo.ViewModel;
using System;
using FenriVo.SmartClient.Shared.Logic.AutoUpdate;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.Utility.System;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel.Internal;

internal sealed class MainViewModel : ViewModelBase, IMainViewModel
{
    /// <summary>
    /// The constructor replaces this initializer's Value, reassigning the get-only auto-property
    /// with one seeded from the update service.
    /// </summary>
    public IValue<bool> IsUpdateAvailable { get; } = new Value<bool>(false);

    private readonly IPeerRegistrationService peerRegistrationService;
    private readonly IRegistrationConfiguration registrationConfiguration;
    private readonly IDialogs dialogs;
    private readonly IAutoUpdateService autoUpdateService;
    private readonly IPeerAuthorizationService peerAuthorizationService;
    private readonly IEmergencyModeService emergencyModeService;

    public MainViewModel(
        IPeerAuthorizationService peerAuthorizationService,
        IPeerRegistrationService peerRegistrationService,
        IRegistrationConfiguration registrationConfiguration,
        IEmergencyModeService emergencyModeService,
        IDialogs dialogs,
        IAutoUpdateService autoUpdateService)
    {
        peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));
        peerRegistrationService.ThrowIfNull(nameof(peerRegistrationService));
        registrationConfiguration.ThrowIfNull(nameof(registrationConfiguration));
        dialogs.ThrowIfNull(nameof(dialogs));
        autoUpdateService.ThrowIfNull(nameof(autoUpdateService));

        this.peerRegistrationService = peerRegistrationService;
        this.peerAuthorizationService = peerAuthorizationService;
        this.registrationConfiguration = registrationConfiguration;
        this.emergencyModeService = emergencyModeService;
        this.dialogs = dialogs;
        this.autoUpdateService = autoUpdateService;
        // Values are seeded from the current service state so the view is correct before any
        // change event fires.
        RegistrationStatus = new Value<RegistrationStatus>(this.peerRegistrationService.RegistrationStatus);
        IsEmergencyMode = new Value<bool>(this.emergencyModeService.IsEmergencyMode);
        HasAccessToken = new Value<bool>(this.peerAuthorizationService.HasAccessToken);
        IsUpdateAvailable = new Value<bool>(this.autoUpdateService.IsUpdateAvailable);

        this.emergencyModeService.EmergencyModeChanged += EmergencyModeChanged;
        // Started, completed and failed all go to one handler, because it only re-reads
        // RegistrationStatus from the sender.
        this.peerRegistrationService.RegistrationStarted += PeerRegistrationChanged;
        this.peerRegistrationService.RegistrationCompleted += PeerRegistrationChanged;
        this.peerRegistrationService.RegistrationFailed += PeerRegistrationChanged;
        this.peerAuthorizationService.HasAccessTokenChanged += AccessTokenChanged;
        this.autoUpdateService.AutoUpdateStatusChanged += AutoUpdateService_AutoUpdateStatusChanged;

        ShowStatusCommand = new(ExecuteShowStatus);
    }

    public IValue<RegistrationStatus> RegistrationStatus { get; }

    public IValue<bool> IsEmergencyMode { get; }

    public IValue<bool> HasAccessToken { get; }

    public Command ShowStatusCommand { get; }

    /// <summary>
    /// Unsubscribing matters because the services hold references to these handlers. Without it
    /// they would keep this view model alive and keep writing to its Values after disposal.
    /// </summary>
    protected override void DisposeManaged()
    {
        peerRegistrationService.RegistrationStarted -= PeerRegistrationChanged;
        peerRegistrationService.RegistrationCompleted -= PeerRegistrationChanged;
        peerRegistrationService.RegistrationFailed -= PeerRegistrationChanged;
        emergencyModeService.EmergencyModeChanged -= EmergencyModeChanged;
        autoUpdateService.AutoUpdateStatusChanged -= AutoUpdateService_AutoUpdateStatusChanged;

        peerAuthorizationService.HasAccessTokenChanged -= AccessTokenChanged;
    }

    private void EmergencyModeChanged(IEmergencyModeService sender, EventArgs args) => IsEmergencyMode.Value = sender.IsEmergencyMode;

    private void PeerRegistrationChanged(IPeerRegistrationService sender, EventArgs args) => RegistrationStatus.Value = sender.RegistrationStatus;

    private void AccessTokenChanged(IAccessTokenSource sender, EventArgs args) => HasAccessToken.Value = sender.HasAccessToken;

    /// <summary>
    /// Unlike the other handlers, this one ignores the untyped sender and reads the stored
    /// autoUpdateService instead.
    /// </summary>
    private void AutoUpdateService_AutoUpdateStatusChanged(object? sender, EventArgs args) => IsUpdateAvailable.Value = autoUpdateService.IsUpdateAvailable;

    private void ExecuteShowStatus(object? obj) => dialogs.ShowStatusView();
}
