/*
 * Exposes the main view's state as observable values, covering registration, emergency mode,
 * access token and update availability, with one command to show status.
 */
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel;

public interface IMainViewModel
{
    IValue<RegistrationStatus> RegistrationStatus { get; }
    IValue<bool> IsEmergencyMode { get; }
    IValue<bool> HasAccessToken { get; }
    IValue<bool> IsUpdateAvailable { get; }

    Command ShowStatusCommand { get; }
}
