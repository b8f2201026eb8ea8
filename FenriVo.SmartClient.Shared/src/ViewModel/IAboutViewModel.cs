/*
 * Exposes the data and commands for an about view. Registration, emergency mode end date, server,
 * peer, location, tenant and version details are observable values, and four commands cover
 * reconnecting, resetting the location, updating and diagnostics.
 */
using FenriVo.SmartClient.Shared.Logic.EmergencyMode;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel;

public interface IAboutViewModel
{
    IValue<RegistrationStatus> RegistrationStatus { get; }
    IValue<EmergencyModeEndDate> EmergencyModeEndDate { get; }
    IValue<bool> IsDiagnosticsUploadEnabled { get; }
    IValue<bool> IsUpdateAvailable { get; }
    IValue<string> ServerName { get; }
    IValue<string> PeerId { get; }
    IValue<string> LocationName { get; }
    IValue<string> TenantSerial { get; }
    IValue<string> ProductVersion { get; }
    IValue<string> InstallerPackageName { get; }
    IValue<string> InstallerPackageVersion { get; }
    /// <summary>
    /// The four IsExecuting values are named after the four commands below, one for each.
    /// </summary>
    IValue<bool> IsExecutingReconnectCommand { get; }
    IValue<bool> IsExecutingResetLocationCommand { get; }
    IValue<bool> IsExecutingUpdateCommand { get; }
    IValue<bool> IsExecutingDiagnosticsCommand { get; }
    Command ReconnectCommand { get; }
    Command ResetLocationCommand { get; }
    Command UpdateCommand { get; }
    Command DiagnosticsCommand { get; }
}
