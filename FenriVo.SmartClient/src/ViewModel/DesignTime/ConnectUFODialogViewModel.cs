/*
 * Implements IConnectUFODialogViewModel with no behaviour: the constructor sets nothing, so
 * AuthorizeCommandStatus and AuthorizeCommand stay null, and the two string properties hold only
 * what a caller assigns.
 */
namespace FenriVo.SmartClient.ViewModel.DesignTime
{
    using JetBrains.Annotations;
    using Abstraction;
    using FenriVo.ViewModel.ComponentModel;
    using FenriVo.ViewModel.Input;

    [UsedImplicitly]
    public sealed class ConnectUFODialogViewModel : IConnectUFODialogViewModel
    {
        public ConnectUFODialogViewModel()
        {
        }

        public string AuthorizationData { get; set; }

        public string AuthorizationUrl { get; set; }

        public IValue<AuthorizeCommandStatus> AuthorizeCommandStatus { get; }

        public Command AuthorizeCommand { get; }
    }
}
