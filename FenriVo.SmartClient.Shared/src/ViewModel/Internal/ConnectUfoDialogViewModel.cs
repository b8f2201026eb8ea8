/*
 * Drives the dialog that authorizes this client with retrieved authorization data. The constructor
 * fetches the retrieval information once and wires AuthorizeCommand to ExecuteAuthorize.
 * ExecuteAuthorize moves AuthorizeCommandStatus from Initial through InProgress to Success or
 * Failure in two stages: first the service processes AuthorizationData, then an access token is
 * requested. Both calls share one CancellationTokenSource, which is cancelled on dispose so
 * closing the dialog stops pending work.
 */
using System;
using System.Threading;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.Utility.System;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel.Internal;

internal sealed class ConnectUfoDialogViewModel : ManagedResource, IConnectUfoDialogViewModel
{
    private readonly IPeerAuthorizationService peerAuthorizationService;
    private readonly ILogger logger;

    private readonly CancellationTokenSource cancellation = new();

    public ConnectUfoDialogViewModel(
        IPeerAuthorizationService peerAuthorizationService,
        ILogger logger)
    {
        this.peerAuthorizationService = peerAuthorizationService;
        this.logger = logger;
        AuthorizeCommandStatus = new Value<AuthorizeCommandStatus>(ViewModel.AuthorizeCommandStatus.Initial);
        AuthorizeCommand = new(ExecuteAuthorize);

        AuthorizationRetrievalInformation = this.peerAuthorizationService.GetAuthorizationRetrievalInformation();
    }

    public string? AuthorizationData { get; set; }

    public AuthorizationRetrievalInformation? AuthorizationRetrievalInformation { get; init; }

    public IValue<AuthorizeCommandStatus> AuthorizeCommandStatus { get; }

    public Command AuthorizeCommand { get; }

#pragma warning disable VSTHRD100
    /// <summary>
    /// Runs as async void so it fits the Command constructor; each await sits in its own try block,
    /// so exceptions end as Failure instead of escaping the method.
    /// </summary>
    private async void ExecuteAuthorize(object? obj)
    {
        AuthorizeCommandStatus.Value = ViewModel.AuthorizeCommandStatus.InProgress;
        try
        {
            // A false result marks Failure and skips the token request. AuthorizationData may be
            // null and is passed on unchanged.
            if (!await peerAuthorizationService.ProcessRetrievedAuthorizationDataAsync(AuthorizationData, cancellation.Token))
            {
                AuthorizeCommandStatus.Value = ViewModel.AuthorizeCommandStatus.Failure;
                return;
            }
        }
        catch (Exception ex)
        {
            logger.Warn("Failed to process authorization data: " + ex.Message);
            AuthorizeCommandStatus.Value = ViewModel.AuthorizeCommandStatus.Failure;
            return;
        }

        try
        {
            string? accessToken = await peerAuthorizationService.GetAccessTokenAsync(cancellation.Token);
            // Success needs a non-empty token: both null and an empty string count as Failure even
            // though no exception was thrown.
            AuthorizeCommandStatus.Value = !string.IsNullOrEmpty(accessToken)
                ? ViewModel.AuthorizeCommandStatus.Success
                : ViewModel.AuthorizeCommandStatus.Failure;
        }
        catch (Exception ex)
        {
            logger.Warn("Initial access token request failed: " + ex.Message);
            AuthorizeCommandStatus.Value = ViewModel.AuthorizeCommandStatus.Failure;
        }
    }
#pragma warning restore VSTHRD100

    protected override void DisposeManaged()
    {
        // Cancel runs before Dispose so requests still awaiting the token are told to stop before
        // the source is released.
        cancellation.Cancel();
        cancellation?.Dispose();
    }
}
