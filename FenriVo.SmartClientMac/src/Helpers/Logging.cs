/*
 * Sets up process logging plus a socket endpoint through which other processes submit log lines.
 * Initialize adds an in-memory fallback target to NLog when needed, then starts a Receiver. Each
 * received request is deserialized, written to the SmartClient logger and answered with a status.
 * CleanupAsync disposes the receiver held in the static field and then shuts NLog down.
 */
using FenriVo.SmartClient.Shared.Infrastructure.Logging;

namespace FenriVo.SmartClientMac.Helpers;

using System;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.InterProcessCommunication.Logging.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;

public static class Logging
{
    public static void Initialize(CancellationToken cancellationToken)
    {
        // A configuration that already defines 'diagnostic' keeps its own target. The added target
        // keeps up to 10000 lines and receives every level from every logger ('*').
        // ReconfigExistingLoggers applies the new rule to loggers created before this call.
        if (NLog.LogManager.Configuration.FindTargetByName("diagnostic") == null)
        {
            var target = new LimitedMemoryTarget
            {
                Name = "diagnostic",
                LineLimit = 10000,
                Layout = "${longdate:universalTime=True} [${pad:padding=-5:inner=${level:uppercase=true}}|${pad:padding=5:inner=${threadId}}] unknown user (fallback logging): ${message}",
            };

            NLog.LogManager.Configuration.AddTarget(target);
            NLog.LogManager.Configuration.AddRuleForAllLevels(target, "*");
            NLog.LogManager.ReconfigExistingLoggers();
        }
        
        var logger = NLog.LogManager.GetLogger("SmartClient");
        
        logger.Info("Started logging.");

        receiver = new Receiver(
            FenriVo.SmartClient.InterProcessCommunication.Logging.Constants.SocketPath,
            OnSocketReadyAsync,
            OnReceiveAsync,
            s => Task.CompletedTask,
            cancellationToken);
    }

    /// <summary>
    /// Errors while deserializing, handling or serializing are logged with their message and
    /// rethrown to the Receiver.
    /// </summary>
    private static Task<ResponseString> OnReceiveAsync(RequestString requestString)
    {
        try
        {
            var outputString = RequestSerializer.SerializeResponse(HandleRequest(RequestSerializer.DeserializeRequest(requestString, typeof(LogParameters))));

            
            return Task.FromResult(outputString);
        }
        catch (Exception ex)
        {
            var logger = NLog.LogManager.GetLogger("SmartClient");
            
            logger.Error("Could not handle received message, error is: " + ex.Message);

            throw;
        }
    }
    
    /// <summary>
    /// Some requests get a Failure response rather than an exception: one that deserializes to
    /// null, or one that is not a LogParameters request with parameters. A logged line reads 'From
    /// &lt;Source&gt; at &lt;Date&gt;: &lt;Message&gt;'.
    /// </summary>
    private static Response HandleRequest(Request request)
    {
        if (request is null)
        {
            return new Response(Status.Failure, $"Unable to deserialize request.");
        }

        if (request is Request<LogParameters, Response> logRequest &&
            logRequest.Parameters is { } logParameters)
        {
            var logger = NLog.LogManager.GetLogger("SmartClient");
            
            logger.Log(MapLevel(logParameters.Level), $"From {logParameters.Source} at {logParameters.Date}: {logParameters.Message}");

            return new Response(Status.Success);
        }

        return new Response(Status.Failure, $"Cannot process action of type {request.Action} or parameters were invalid.");
    }
    
    /// <summary>
    /// Info, Warn and Error map one-to-one; any other level falls back to Warn.
    /// </summary>
    private static NLog.LogLevel MapLevel(LogLevel level)
    {
        return level switch
        {
            LogLevel.Info => NLog.LogLevel.Info,
            LogLevel.Warn => NLog.LogLevel.Warn,
            LogLevel.Error => NLog.LogLevel.Error,
            _ => NLog.LogLevel.Warn,
        };
    }
    
    private static Task OnSocketReadyAsync()
    {
        var logger = NLog.LogManager.GetLogger("SmartClient");
        
        logger.Info("Remote Logging enabled.");
        
        return Task.CompletedTask;
    }

    /// <summary>
    /// The receiver is disposed first and NLog is shut down last, which flushes its targets. The
    /// field is null if Initialize never ran.
    /// </summary>
    public static async Task CleanupAsync()
    {
        if (receiver is not null)
        {
            await receiver.DisposeAsync();
        }
        
        var logger = NLog.LogManager.GetLogger("SmartClient");
        
        logger.Info("Finishing logging.");

        NLog.LogManager.Shutdown();
    }

    private static Receiver? receiver;
}
