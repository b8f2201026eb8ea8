/*
 * Presents the web-submission server URL and its online state to the view. When the configuration
 * uses the handshake protocol, CheckToken requests an upload token. It marks the server online
 * when a token comes back and offline otherwise, with ClientIsCheckingOnlineStatus set while the
 * check runs. Without the protocol, the command does nothing.
 */
namespace FenriVo.SmartClient.ViewModel.Implementation
{
    using System;
    using ViewModel.Abstraction;
    using Data.Configuration.Abstraction;
    using Logic.Abstraction;
    using NLog;
    using FenriVo.ViewModel.ComponentModel;
    using FenriVo.ViewModel.Input;

    internal sealed class WebSubmissionViewModel : ViewModelBase, IWebSubmissionViewModel
    {
        private readonly IWebSubmissionConfiguration webSubmissionConfiguration;
        private readonly IWebSubmissionTokenService tokenService;
        private readonly ILogger logger;
        /// <summary>
        /// Starts true, so the server shows as online until a check reports otherwise.
        /// </summary>
        public IValue<bool> RemoteServerIsOnline { get; } = new Value<bool>(true);

        public IValue<bool> ClientIsCheckingOnlineStatus { get; } = new Value<bool>(false);

        public WebSubmissionViewModel(IWebSubmissionConfiguration webSubmissionConfiguration, IWebSubmissionTokenService tokenService, ILogger logger)
        {
            this.webSubmissionConfiguration = webSubmissionConfiguration;
            RemoteServerIsCheckable = webSubmissionConfiguration.UseHandshakeProtocol;
            this.tokenService = tokenService;
            this.logger = logger;

            // Both branches create a command, so CheckToken is never null and can always be
            // executed.
            CheckToken = webSubmissionConfiguration.UseHandshakeProtocol ? new Command(ExecuteCheckTokenAsync) : new Command(DoNothing);
            Url = new Value<string>(this.webSubmissionConfiguration.Url);
        }

        public IValue<string> Url { get; }

        public bool RemoteServerIsCheckable { get; }

        public Command CheckToken { get; }

        /// <summary>
        /// Exceptions are caught inside, because an async void method gives its caller no task to
        /// observe them.
        /// </summary>
        private async void ExecuteCheckTokenAsync(object obj)
        {
            try
            {
                ClientIsCheckingOnlineStatus.Value = true;
                using (var t = await tokenService.GetUploadTokenAsync())
                {
                    if (t.HasValue)
                    {
                        RemoteServerIsOnline.Value = true;
                        logger.Trace("Remote server '" + Url.Value + "' is online in WebSubmissionViewModel");
                    }
                    else
                    {
                        RemoteServerIsOnline.Value = false;
                        logger.Trace("Remote server '" + Url.Value + "' appears offline in WebSubmissionViewModel");
                    }
                    // Cleared inside the using block, before the token is disposed.
                    ClientIsCheckingOnlineStatus.Value = false;
                }
            }
            catch(Exception exception)
            {
                logger.Error("Unexpected error in WebSubmissionViewModel: " + exception.Message + " " + exception.StackTrace);
                // Any failure, including one from the token request, counts as offline and also
                // ends the busy state.
                RemoteServerIsOnline.Value = false;
                ClientIsCheckingOnlineStatus.Value = false;
            }
}

        private void DoNothing(object obj)
        {
        }
    }
}
