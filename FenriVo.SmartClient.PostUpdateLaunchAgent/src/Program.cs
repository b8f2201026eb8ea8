/*
 * Runs a macOS agent that stays alive until process exit and answers serialized socket requests;
 * the one request it acts on relaunches the app and reports how the launch went. Main creates one
 * cancellation token and shares it with the logger, the receiver and every wait. ListenAsync holds
 * the receiver open until that token is cancelled. Each incoming request goes through
 * OnReceiveAsync, then HandleRequestAsync, then RelaunchAfterUpdateAsync, and the resulting
 * Response is serialized back to the sender.
 */
using System;
using System.Diagnostics;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.InterProcessCommunication.Logging;
using Constants = FenriVo.SmartClient.InterProcessCommunication.PostUpdateLaunchAgent.Constants;
using FenriVo.SmartClient.InterProcessCommunication.PostUpdateLaunchAgent.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

namespace FenriVo.SmartClient.PostUpdateLaunchAgent;

[SupportedOSPlatform("osx14.0")]
public static class MainClass
{
    public static async Task Main(string[] args)
    {
        using var cancellation = new CancellationTokenSource();

        // Cancelling on ProcessExit is what ends the infinite wait in ListenAsync, so the receiver
        // gets disposed during shutdown.
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => cancellation.Cancel();

        var logger = new Logger(Constants.LogSource, cancellation.Token);
        var receiver = new MessageReceiver(logger, cancellation.Token);
        await receiver.ListenAsync();
    }
}

internal sealed class MessageReceiver(Logger logger, CancellationToken cancellationToken)
{
    private readonly Logger logger = logger;
    private readonly CancellationToken cancellationToken = cancellationToken;

    public async Task ListenAsync()
    {
        // The receiver is built with the socket path and three callbacks, and OnReceiveAsync does
        // the request work; this method only keeps the receiver alive until cancellation.
        var receiver = new Receiver(Constants.SocketPath, OnSocketReadyAsync, OnReceiveAsync, OnLogAsync, cancellationToken);

        try
        {
            // This delay can only end through cancellation, so the catch is the normal exit path,
            // and finally disposes the receiver on every path out of the try.
            await Task.Delay(Timeout.Infinite, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            return;
        }
        finally
        {
            await receiver.DisposeAsync();
        }

        return;
    }

    /// <summary>
    /// No setup is needed when the socket becomes ready.
    /// </summary>
    private static Task OnSocketReadyAsync() => Task.CompletedTask;

    private async Task OnLogAsync(string logMessage)
    {
        await this.logger.InfoAsync(logMessage);
    }

    private async Task<ResponseString> OnReceiveAsync(RequestString requestString)
    {
        // RelaunchAfterUpdateParameters is the only parameter type passed to the deserializer, and
        // a null result is answered as Declined below.
        var request = RequestSerializer.DeserializeRequest(requestString, [typeof(RelaunchAfterUpdateParameters)]);
        var processed = await HandleRequestAsync(request);
        return RequestSerializer.SerializeResponse(processed);
    }

    private async Task<Response> HandleRequestAsync(Request? request)
    {
        if (request is null)
        {
            await this.logger.ErrorAsync("Unable to deserialize request.");
            return new Response(Status.Declined, "Unable to deserialize request.");
        }

        // The pattern needs both the exact request type and non-null Parameters; any other request
        // falls through to a Declined response naming its action.
        if (request is Request<RelaunchAfterUpdateParameters, Response> { Parameters: not null } relaunchAfterUpdateRequest)
        {
            return await RelaunchAfterUpdateAsync(relaunchAfterUpdateRequest.Parameters);
        }

        await this.logger.ErrorAsync($"Cannot process action of type {request.Action:G} or parameters were invalid.");
        return new Response(Status.Declined, $"Cannot process action of type {request.Action:G} or parameters were invalid.");
    }

    private async Task<Response> RelaunchAfterUpdateAsync(RelaunchAfterUpdateParameters parameters)
    {
        // The bundle path is quoted because it contains a space, and everything after --args goes
        // to the launched app rather than to open.
        var processStartInfo = new ProcessStartInfo()
        {
            WindowStyle = ProcessWindowStyle.Normal,
            CreateNoWindow = false,
            UseShellExecute = false,
            ErrorDialog = false,
            RedirectStandardError = false,
            FileName = @"/usr/bin/open",
            Arguments = "\"/Applications/uniFLOW SmartClient.app\" --args \"--show-update-completed-notification\"",
        };

        var process = Process.Start(processStartInfo);

        if (process is null)
        {
            return new Response(Status.Failure, "Unable to start macOS application launcher.");
        }

        // The loop polls every 500 ms for at most 10 attempts, which gives the 5 seconds quoted
        // below (10 × 500 ms); cancellation throws out of Task.Delay and leaves the method.
        var waitAttempts = 0;

        // macOS will cleanup any children processes spawned by this agent once the last connected client has been disconnected.
        while (!process.HasExited && waitAttempts < 10)
        {
            waitAttempts++;
            await Task.Delay(500, cancellationToken);
        }

        if (!process.HasExited)
        {
            await this.logger.ErrorAsync($"macOS application launcher failed to complete the launch within 5 seconds.");
            return new Response(Status.Failure, "macOS application launcher failed to complete the launch within 5 seconds.");
        }

        // The launcher reports failure through a nonzero exit code, which is passed back to the
        // caller; exit code 0 yields Success.
        if (process.ExitCode is not 0)
        {
            await this.logger.ErrorAsync($"macOS application launcher failed to launch SmartClient: Exit code {process.ExitCode}.");
            return new Response(Status.Failure, $"macOS application launcher failed to launch SmartClient: Exit code {process.ExitCode}.");
        }

        return new Response(Status.Success);
    }
}
