/*
 * Receives log messages that other processes send over the socket at Constants.SocketPath and
 * writes them into this process's NLog logger. The constructor starts a Receiver with three
 * callbacks: one logs that the socket is ready, one turns each request into a log entry and a
 * reply, and the third ignores its argument. Each request is deserialized as LogParameters, mapped
 * to an NLog level and answered with Success, or with Failure and a reason when it cannot be used.
 * DisposeAsync cancels the token the receiver was built with, then disposes the receiver.
 */
using NLog;
using FenriVo.SmartClient.InterProcessCommunication.Logging;
using FenriVo.SmartClient.InterProcessCommunication.Logging.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;
using FenriVo.Utility.System;
using LogLevel = NLog.LogLevel;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClientMac.Helpers;
public sealed class InterProcessLogging : IAsyncDisposable
{
    private readonly CancellationTokenSource cancellation;
    private readonly ILogger logger;
    private readonly Receiver receiver;

    public InterProcessLogging(ILogger logger)
    {
        logger.ThrowIfNull(nameof(logger));

        cancellation = new CancellationTokenSource();
        this.logger = logger;

        this.logger.Info("Starting inter-process logging.");

        receiver = new Receiver(
            Constants.SocketPath,
            OnSocketReadyAsync,
            OnReceiveAsync,
            _ => Task.CompletedTask,
            cancellation.Token);
    }

    public async ValueTask DisposeAsync()
    {
        // Signals the token given to the Receiver in the constructor before the receiver itself is
        // disposed.
        await cancellation.CancelAsync();
        cancellation.Dispose();

        if (receiver is not null)
        {
            await receiver.DisposeAsync();
        }

        logger.Info("Stopped inter-process logging.");
    }

    /// <summary>
    /// Deserialization or serialization errors are logged and rethrown, so no reply is built for
    /// them and the receiver gets the exception.
    /// </summary>
    private Task<ResponseString> OnReceiveAsync(RequestString requestString)
    {
        try
        {
            var request = RequestSerializer.DeserializeRequest(requestString, typeof(LogParameters));
            return Task.FromResult(RequestSerializer.SerializeResponse(HandleRequest(request)));
        }
        catch (Exception e)
        {
            this.logger.Error($"Could not handle received message, error is: {e.Message}");
            throw;
        }
    }

    private Response HandleRequest(Request? request)
    {
        if (request is null)
        {
            return new Response(FenriVo.SmartClient.InterProcessCommunication.Shared.Models.Status.Failure, "Unable to deserialize request.");
        }

        // Only a request of exactly Request<LogParameters, Response> with non-null parameters is
        // logged. Other actions, or missing parameters, get the Failure reply below, which names
        // the action.
        if (request is Request<LogParameters, Response> { Parameters: not null } logRequest)
        {
            var logParameters = logRequest.Parameters;
            // Example: Source "Printer", Message "done" and level Error produce an NLog Error
            // entry reading "From Printer at <Date>: done".
            this.logger.Log(MapLevel(logParameters.Level), $"From {logParameters.Source} at {logParameters.Date}: {logParameters.Message}");
            return new Response(FenriVo.SmartClient.InterProcessCommunication.Shared.Models.Status.Success, null);
        }

        return new Response(FenriVo.SmartClient.InterProcessCommunication.Shared.Models.Status.Failure, $"Cannot process action of type {request.Action} or parameters were invalid.");
    }

    /// <summary>
    /// Info, Warn and Error keep their level; any other value is logged at Warn.
    /// </summary>
    private static LogLevel MapLevel(FenriVo.SmartClient.InterProcessCommunication.Logging.Models.LogLevel level)
    {
        return level switch
        {
            FenriVo.SmartClient.InterProcessCommunication.Logging.Models.LogLevel.Info => LogLevel.Info,
            FenriVo.SmartClient.InterProcessCommunication.Logging.Models.LogLevel.Warn => LogLevel.Warn,
            FenriVo.SmartClient.InterProcessCommunication.Logging.Models.LogLevel.Error => LogLevel.Error,
            _ => LogLevel.Warn,
        };
    }

    private Task OnSocketReadyAsync()
    {
        this.logger.Info("Remote Logging enabled.");
        return Task.CompletedTask;
    }
}
