/*
 * Backs a dialog that takes authorization data as editable text, and exposes an authorize command
 * with its status as an observable value.
 */
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel;

public interface IConnectUfoDialogViewModel
{
    string AuthorizationData { get; set; }

    AuthorizationRetrievalInformation AuthorizationRetrievalInformation { get; }

    IValue<AuthorizeCommandStatus> AuthorizeCommandStatus { get; }
    Command AuthorizeCommand { get; }
}
