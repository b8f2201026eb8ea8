/*
 * Design-time web submission data: a sample URL, a checkable server shown as online and no check
 * in progress. The Value properties are built anew on each read, and CheckToken is null.
 */
using FenriVo.ViewModel;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel.DesignTime;

public sealed class WebSubmissionViewModel : ViewModelBase, IWebSubmissionViewModel
{
    public IValue<string> Url => new FenriVo.ViewModel.ComponentModel.Value<string>("some.internet-gateway.com");
    public bool RemoteServerIsCheckable => true;
    public IValue<bool> RemoteServerIsOnline => new FenriVo.ViewModel.ComponentModel.Value<bool>(true);
    public IValue<bool> ClientIsCheckingOnlineStatus => new FenriVo.ViewModel.ComponentModel.Value<bool>(false);
    public Command CheckToken => null!;
}
