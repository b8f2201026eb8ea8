/*
 * Design-time main model showing a registered peer with emergency mode off, no access token and no
 * update available; each flag is a Value set once, and ShowStatusCommand is null.
 */
using FenriVo.ViewModel;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel.DesignTime;

public sealed class MainViewModel : ViewModelBase, IMainViewModel
{
    public IValue<RegistrationStatus> RegistrationStatus { get; } = new Value<RegistrationStatus>(Logic.Peer.RegistrationStatus.Registered);
    public IValue<bool> IsEmergencyMode { get; } = new Value<bool>(false);
    public IValue<bool> HasAccessToken { get; } = new Value<bool>(false);
    public IValue<bool> IsUpdateAvailable { get; } = new Value<bool>(false);
    public Command ShowStatusCommand => null!;
}
