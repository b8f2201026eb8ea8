/*
 * Dialog model for authorization: writable AuthorizationData, a read-only AuthorizationUrl, the
 * command itself, and an observable IValue of its status.
 */
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.ViewModel.Abstraction
{
    public interface IConnectUFODialogViewModel
    {
        string AuthorizationData { get; set; }
        string AuthorizationUrl { get; }
        IValue<AuthorizeCommandStatus> AuthorizeCommandStatus { get; }
        Command AuthorizeCommand { get; }
    }
}
