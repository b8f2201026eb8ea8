/*
 * Supplies fixed sample values for the about view at design time, so it can render without live
 * services. The status and text values are Value wrappers set once in their initializers, and
 * nothing here changes them afterwards. All four commands are null.
 */
using FenriVo.ViewModel;
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel.DesignTime;

public sealed class AboutViewModel : ViewModelBase, IAboutViewModel
{
    /// <summary>
    /// Registered is used so the view renders the registered state.
    /// </summary>
    public IValue<RegistrationStatus> RegistrationStatus { get; } = new Value<RegistrationStatus>(Logic.Peer.RegistrationStatus.Registered);
    public IValue<string?> ServerName { get; } = new Value<string?>("some.test-server.com");
    public IValue<string?> PeerId { get; } = new Value<string?>("806656AE-B782-4E72-B788-1F0CA548C7F4");
    public IValue<string?> LocationName { get; } = new Value<string?>("Test Location");
    public IValue<string?> TenantSerial { get; } = new Value<string?>("TE1234689");
    public IValue<string?> ProductVersion { get; } = new Value<string?>("2023.4.0");
    public IValue<string?> InstallerPackageName { get; } = new Value<string?>("SmartClientInstaller");
    public IValue<string?> InstallerPackageVersion { get; } = new Value<string?>("2023.4.0.1");
    
    public IValue<bool> IsExecutingReconnectCommand { get; } = new Value<bool>(false);
    public IValue<bool> IsExecutingResetLocationCommand { get; } = new Value<bool>(false);
    public IValue<bool> IsExecutingUpdateCommand { get; } = new Value<bool>(false);
    public IValue<bool> IsExecutingDiagnosticsCommand { get; } = new Value<bool>(false);

    /// <summary>
    /// These expression-bodied properties build a new Value on every read, unlike the
    /// initializer-backed ones above, so two reads never return the same instance. The end date
    /// starts with no value.
    /// </summary>
    public IValue<EmergencyModeEndDate?> EmergencyModeEndDate => new Value<EmergencyModeEndDate?>();

    public IValue<bool> IsDiagnosticsUploadEnabled => new Value<bool>(false);
    public IValue<bool> IsUpdateAvailable => new Value<bool>(false);

    public Command? ReconnectCommand => null;

    public Command? ResetLocationCommand => null;

    public Command? UpdateCommand => null;

    public Command? DiagnosticsCommand => null;
}
