/*
 * Gives the connect dialog design-time data: AuthorizationData is a plain settable property, while
 * the retrieval information, status and command are null, so the null-forgiven members must not be
 * dereferenced.
 */
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel.DesignTime;

public sealed class ConnectUFODialogViewModel : IConnectUfoDialogViewModel
{
    public string? AuthorizationData { get; set; }

    public AuthorizationRetrievalInformation? AuthorizationRetrievalInformation => null;
    public IValue<AuthorizeCommandStatus> AuthorizeCommandStatus => null!;

    public Command AuthorizeCommand => null!;
}
