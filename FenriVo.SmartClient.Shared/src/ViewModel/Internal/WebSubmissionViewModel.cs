/*
 * Shows the web submission server URL and, when the handshake protocol is configured, lets the
 * user check whether that server is reachable. The check asks the token service for an upload
 * token: a token with a value marks the server online, while no value or any exception marks it
 * offline. ClientIsCheckingOnlineStatus is true only while a check runs. Without the handshake
 * protocol, RemoteServerIsCheckable is false and CheckToken does nothing.
 */
using FenriVo.ViewModel;
using System;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.WebSubmission;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel.Internal;

internal sealed class WebSubmissionViewModel : ViewModelBase, IWebSubmissionViewModel
{
    /// <summary>
    /// Starts as true, so the server counts as online until a check says otherwise.
    /// </summary>
    public IValue<bool> RemoteServerIsOnline { get; } = new FenriVo.ViewModel.ComponentModel.Value<bool>(true);
    public IValue<bool> ClientIsCheckingOnlineStatus { get; } = new FenriVo.ViewModel.ComponentModel.Value<bool>(false);

    private readonly IWebSubmissionConfiguration webSubmissionConfiguration;
    private readonly IWebSubmissionTokenService tokenService;
    private readonly ILogger logger;
    
    public WebSubmissionViewModel(IWebSubmissionConfiguration webSubmissionConfiguration,
        IWebSubmissionTokenService tokenService,
        ILogger logger)
    {
        this.webSubmissionConfiguration = webSubmissionConfiguration;
        RemoteServerIsCheckable = webSubmissionConfiguration.UseHandshakeProtocol;
        
        
        this.tokenService = tokenService;
        this.logger = logger;

        // The configuration is read once here, so a later change to UseHandshakeProtocol does not
        // switch the command.
        CheckToken = webSubmissionConfiguration.UseHandshakeProtocol
            ? new Command(ExecuteCheckTokenAsync)
            : new Command(DoNothing);
        
        Url = new FenriVo.ViewModel.ComponentModel.Value<string>(this.webSubmissionConfiguration.Url);
    }

    public IValue<string> Url { get; }
    
    public bool RemoteServerIsCheckable { get; }

    public Command CheckToken { get; }

    #pragma warning disable VSTHRD100
    private async void ExecuteCheckTokenAsync(object? obj)
    {
        try
        {
            ClientIsCheckingOnlineStatus.Value = true;
            
            // The token is disposed when the method leaves this scope; only whether it has a value
            // matters here.
            using var token = await tokenService.GetUploadTokenAsync();

            if (token.HasValue)
            {
                RemoteServerIsOnline.Value = true;
                logger.Trace($"Remote server '{Url.Value}' is online in WebSubmissionViewModel");
            }
            else
            {
                RemoteServerIsOnline.Value = false;
                logger.Trace($"Remote server '{Url.Value}' appears offline in WebSubmissionViewModel");
            }
            ClientIsCheckingOnlineStatus.Value = false;
        }
        catch (Exception ex)
        {
            // An exception counts as the server being offline and ends the check.
            logger.Error(ex, $"Unexpected error in {nameof(WebSubmissionViewModel)}: {ex.Message} {ex.StackTrace}");
            RemoteServerIsOnline.Value = false;
            ClientIsCheckingOnlineStatus.Value = false;
        }
    }
    
    private void DoNothing(object? obj)
    {
        // deliberately empty
    }
}
