/*
 * Authorizes a peer from a dialog: shows the service's authorization URL, takes the data the user
 * enters and, on command, hands it to the peer authorization service. The outcome is published as
 * a status that moves from Initial to InProgress to Success or Failure within one call.
 */
namespace FenriVo.SmartClient.ViewModel.Implementation
{
    using Abstraction;
    using Logic.Abstraction;
    using FenriVo.ViewModel.ComponentModel;
    using FenriVo.ViewModel.Input;

    internal sealed class ConnectUFODialogViewModel : IConnectUFODialogViewModel
    {
        private readonly IPeerAuthorizationService peerAuthorizationService;
        
        public ConnectUFODialogViewModel(IPeerAuthorizationService peerAuthorizationService)
        {
            this.peerAuthorizationService = peerAuthorizationService;
            AuthorizeCommandStatus = new Value<AuthorizeCommandStatus>(Abstraction.AuthorizeCommandStatus.Initial);
            AuthorizeCommand = new Command(ExecuteAuthorize);
        }

        /// <summary>
        /// Passed unchanged to the service and is null until it is set.
        /// </summary>
        public string AuthorizationData { get; set; }

        public string AuthorizationUrl => peerAuthorizationService.AuthorizationUrl;

        public IValue<AuthorizeCommandStatus> AuthorizeCommandStatus { get; }

        public Command AuthorizeCommand { get; }

        public void ExecuteAuthorize(object obj)
        {
            AuthorizeCommandStatus.Value = Abstraction.AuthorizeCommandStatus.InProgress;
            var authorizationSuccessful = peerAuthorizationService.RetrievedAuthorizationResponse(AuthorizationData);
            // If the service call throws, this line is never reached and the status stays at
            // InProgress.
            AuthorizeCommandStatus.Value = authorizationSuccessful
                                               ? Abstraction.AuthorizeCommandStatus.Success
                                               : Abstraction.AuthorizeCommandStatus.Failure;
        }
    }
}
