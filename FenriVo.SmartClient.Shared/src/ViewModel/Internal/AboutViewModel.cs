/*
 * Mirrors registration, emergency mode, diagnostics, update and configuration state into bindable
 * values for the about view, and runs four commands: reconnect, reset location, install update and
 * build diagnostics. Every watched service event funnels into one Refresh that rereads all values,
 * so no handler depends on which event fired or what it carried. Each command sets its own
 * IsExecuting flag before awaiting its service and clears it in a finally block. The constructor
 * makes the event subscriptions and DisposeManaged undoes them.
 */
using FenriVo.ViewModel;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using FenriVo.SmartClient.Shared.Logic.AutoUpdate;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Diagnostics;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;
using System;
using FenriVo.Utility.System.IO;
using FenriVo.Utility.System;
using FenriVo.SmartClient.Shared.Logic.Diagnostics.Internal;

namespace FenriVo.SmartClient.Shared.ViewModel.Internal;

internal sealed class AboutViewModel : ViewModelBase, IAboutViewModel {
    #region Fields
    private readonly IDialogs dialogs;
    private readonly IPeerRegistrationService peerRegistrationService;
    private readonly IRegistrationConfiguration registrationConfiguration;
    private readonly IAutoUpdateService autoUpdateService;
    private readonly IEmergencyModeService emergencyModeService;
    private readonly IDiagnosticsService diagnosticsService;
    private readonly IDiagnosticsConfiguration diagnosticsConfiguration;
    private readonly INameService nameService;
    private readonly IGlobalConfiguration globalConfiguration;
    private readonly ILogging logging;
    #endregion Fields
    #region Constructors
    public AboutViewModel(IDialogs dialogs,
                          IPeerRegistrationService peerRegistrationService,
                          IRegistrationConfiguration registrationConfiguration,
                          IAutoUpdateService autoUpdateService,
                          IEmergencyModeService emergencyModeService,
                          IDiagnosticsService diagnosticsService,
                          IDiagnosticsConfiguration diagnosticsConfiguration,
                          INameService nameService,
                          IGlobalConfiguration globalConfiguration,
                          ILogging logging) {
        this.dialogs = dialogs;
        this.peerRegistrationService = peerRegistrationService;
        this.registrationConfiguration = registrationConfiguration;
        this.autoUpdateService = autoUpdateService;
        this.emergencyModeService = emergencyModeService;
        this.diagnosticsService = diagnosticsService;
        this.diagnosticsConfiguration = diagnosticsConfiguration;
        this.nameService = nameService;
        this.globalConfiguration = globalConfiguration;
        this.logging = logging;

        // Subscribing before the first Refresh means a change that arrives during construction
        // still triggers a reread instead of being missed.
        this.diagnosticsConfiguration.ConfigurationChanged += DiagnosticsConfigurationChanged;
        // Started, completed and failed share one handler that ignores which event fired and
        // rereads everything through Refresh.
        this.peerRegistrationService.RegistrationStarted += PeerRegistrationChanged;
        this.peerRegistrationService.RegistrationCompleted += PeerRegistrationChanged;
        this.peerRegistrationService.RegistrationFailed += PeerRegistrationChanged;
        this.autoUpdateService.AutoUpdateStatusChanged += AutoUpdateService_AutoUpdateStatusChanged;
        this.emergencyModeService.EmergencyModeChanged += EmergencyModeService_EmergencyModeChanged;

        ReconnectCommand = new(ExecuteReconnect);
        ResetLocationCommand = new(ExecuteLocationReset);
        UpdateCommand = new(ExecuteUpdate);
        DiagnosticsCommand = new(ExecuteDiagnostics);

        // Seeds every value once; until this call the properties hold only their initializers.
        Refresh();
    }
    #endregion Constructors
    #region Properties
    public IValue<RegistrationStatus> RegistrationStatus { get; } = new Value<RegistrationStatus>();
    public IValue<EmergencyModeEndDate> EmergencyModeEndDate { get; } = new Value<EmergencyModeEndDate>();
    public IValue<bool> IsDiagnosticsUploadEnabled { get; } = new Value<bool>(false);
    public IValue<bool> IsUpdateAvailable { get; } = new Value<bool>(false);
    public IValue<string> ServerName { get; } = new Value<string>();
    public IValue<string> PeerId { get; } = new Value<string>();
    public IValue<string> LocationName { get; } = new Value<string>();
    public IValue<string> TenantSerial { get; } = new Value<string>();
    public IValue<string> ProductVersion { get; } = new Value<string>();
    public IValue<string> InstallerPackageName { get; } = new Value<string>();
    public IValue<string> InstallerPackageVersion { get; } = new Value<string>();

    public IValue<bool> IsExecutingReconnectCommand { get; } = new Value<bool>(false);
    public IValue<bool> IsExecutingResetLocationCommand { get; } = new Value<bool>(false);
    public IValue<bool> IsExecutingUpdateCommand { get; } = new Value<bool>(false);
    public IValue<bool> IsExecutingDiagnosticsCommand { get; } = new Value<bool>(false);
    public Command ReconnectCommand { get; }
    public Command ResetLocationCommand { get; }
    public Command UpdateCommand { get; }
    public Command DiagnosticsCommand { get; }
    #endregion Properties

    /// <summary>
    /// Removes each of the six subscriptions made in the constructor; otherwise the services keep a
    /// reference to this view model and keep calling Refresh on it.
    /// </summary>
    protected override void DisposeManaged() {
        peerRegistrationService.RegistrationStarted -= PeerRegistrationChanged;
        peerRegistrationService.RegistrationCompleted -= PeerRegistrationChanged;
        peerRegistrationService.RegistrationFailed -= PeerRegistrationChanged;
        diagnosticsConfiguration.ConfigurationChanged -= DiagnosticsConfigurationChanged;
        autoUpdateService.AutoUpdateStatusChanged -= AutoUpdateService_AutoUpdateStatusChanged;
        emergencyModeService.EmergencyModeChanged -= EmergencyModeService_EmergencyModeChanged;
    }

    private void AutoUpdateService_AutoUpdateStatusChanged(object sender, EventArgs args) {
        Refresh();
    }
    private void EmergencyModeService_EmergencyModeChanged(object sender, EventArgs args) {
        Refresh();
    }

    private void DiagnosticsConfigurationChanged(object sender, EventArgs args) {
        Refresh();
    }
    private void PeerRegistrationChanged(IPeerRegistrationService sender, EventArgs args) {
        Refresh();
    }

    /// <summary>
    /// Overwrites every bindable value from current service and configuration state. Null
    /// configuration strings become an empty string, except ServerName, which is assigned as read.
    /// </summary>
    private void Refresh() {
        RegistrationStatus.Value = peerRegistrationService.RegistrationStatus;
        EmergencyModeEndDate.Value = emergencyModeService.EmergencyModeEndDate;
        IsDiagnosticsUploadEnabled.Value = diagnosticsConfiguration.IsDiagnosticsUploadEnabled;
        IsUpdateAvailable.Value = autoUpdateService.IsUpdateAvailable;
        ServerName.Value = registrationConfiguration.ManagementServer;
        // The peer id is turned into text only when IfNotEmpty yields a result; a null result
        // falls back to an empty string.
        PeerId.Value = registrationConfiguration.PeerId.IfNotEmpty(guid => guid.ToString()) ?? string.Empty;
        TenantSerial.Value = registrationConfiguration.TenantSerial ?? string.Empty;
        ProductVersion.Value = globalConfiguration.ProductVersion?.Value ?? string.Empty;
        InstallerPackageName.Value =  globalConfiguration.InstallerName?.Value ?? string.Empty;
        InstallerPackageVersion.Value = globalConfiguration.PackageVersion?.Value ?? string.Empty;
        LocationName.Value = registrationConfiguration.LocationName ?? string.Empty;
    }

    /// <summary>
    /// The flag stays true across the await so the view can show progress, and the finally block
    /// clears it even when the call throws.
    /// </summary>
    private async void ExecuteReconnect(object obj) {
        IsExecutingReconnectCommand.Value = true;
        try {
            await peerRegistrationService.ForceReRegistrationAsync();
        } finally {
            IsExecutingReconnectCommand.Value = false;
        }
    }

    private async void ExecuteLocationReset(object obj) {
        IsExecutingResetLocationCommand.Value = true;
        try {
            await peerRegistrationService.ResetLocationAsync();
        } finally {
            IsExecutingResetLocationCommand.Value = false;
        }
    }

    private async void ExecuteUpdate(object obj) {
        IsExecutingUpdateCommand.Value = true;
        try {
            // Only a false result shows the alert; a successful install shows nothing here.
            if (!await autoUpdateService.TryInstallUpdateAsync()) {
                dialogs.ShowAlert(Resources.UpdateFailed.Title, Resources.UpdateFailed.Message);
            }
        } finally {
            IsExecutingUpdateCommand.Value = false;
        }
    }

    private async void ExecuteDiagnostics(object obj) {
        IsExecutingDiagnosticsCommand.Value = true;
        try {
            // The version text is built from the bound values, so it reflects the last Refresh
            // rather than a fresh read; its lines are joined by CRLF.
            var versionString = $"Version: {ProductVersion.Value}\r\nPackage Version: {InstallerPackageVersion.Value}\r\nPackage name: {InstallerPackageName.Value}";
            var diagnosticsFile = await diagnosticsService.BuildZipFileAsync(logging, versionString);
            
            // The upload switch is read from the bound value set by Refresh, not from the
            // configuration directly.
            if (IsDiagnosticsUploadEnabled.Value) {
                // The id is the FQDN followed directly by a 14-digit UTC timestamp in
                // yyyyMMddHHmmss form with no separator; a FQDN of "host" gives "host" plus those
                // 14 digits.
                var fileId = nameService.FQDN + DateTime.UtcNow.ToString("yyyyMMddHHmmss");
                var result = await diagnosticsFile.TrySendAsync(fileId);
                // One result picks both the title and the message; only the success message is
                // formatted with the file id, so the user can quote it.
                var title = result ? Resources.StatusView.Diagnostic.SendDiagnosticsTitle : Resources.StatusView.Diagnostic.SendDiagnosticsErrorTitle;
                var message = result ? string.Format(Resources.StatusView.Diagnostic.SendDiagnosticsMessage, fileId) : Resources.StatusView.Diagnostic.SendDiagnosticsErrorMessage;
                // Save Log is offered whether or not the send succeeded, and Cancel does nothing,
                // so the built file stays available to save.
                dialogs.ShowInfo(title, message, [new ButtonConfiguration(Resources.StatusView.Diagnostic.CancelButton, action: () => { }),
                    new ButtonConfiguration(Resources.StatusView.Diagnostic.SaveLogButton, action: () => { TrySaveFile(diagnosticsFile); })]);
                // Returning skips the immediate save below; the finally block still clears the
                // flag.
                return;
            }

            // With uploads off, the user goes straight to the save dialog.
            TrySaveFile(diagnosticsFile);
        } finally {
            IsExecutingDiagnosticsCommand.Value = false;
        }
    }

    /// <summary>
    /// Asks for a destination using the file's default name and extension. A default result ends
    /// without saving or any message. When saving fails, the error dialog's Select Other Folder
    /// button calls this method again, so the user can retry until a save succeeds or they cancel.
    /// </summary>
    private void TrySaveFile(IDiagnosticsFile diagnosticsFile) {
        var destinationFile = dialogs.ShowSaveFileDialog(diagnosticsFile.DefaultFileName, diagnosticsFile.DefaultExtension);
        if (destinationFile == default) return;

        if (diagnosticsFile.TrySave(destinationFile)) return;

        dialogs.ShowInfo(Resources.StatusView.Diagnostic.SaveDiagnosticsErrorTitle,
                         Resources.StatusView.Diagnostic.SaveDiagnosticsErrorMessage,
                         [new ButtonConfiguration(Resources.StatusView.Diagnostic.CancelButton, action: () => { }),
                              new ButtonConfiguration(Resources.StatusView.Diagnostic.SelectOtherFolderButton, action: () => { TrySaveFile(diagnosticsFile); })]);
    }
}
