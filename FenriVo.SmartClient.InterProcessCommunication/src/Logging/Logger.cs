/*
 * Writes each log line to the console and sends it as a LogMessage request to the log socket.
 * Messages that cannot be delivered stay in an in-memory cache, which lives only as long as this
 * Logger. Cached messages are retried, oldest first, whenever a later log call runs. Errors are
 * always cached first and then flushed. Warnings and infos try a direct send and are cached only
 * when that send throws.
 */
using System.Collections.ObjectModel;
using FenriVo.SmartClient.InterProcessCommunication.Logging.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;
using FenriVo.Utility.Collections;

namespace FenriVo.SmartClient.InterProcessCommunication.Logging;

public sealed class Logger
{
    private readonly LogSource source;
    private readonly Sender sender;

    /// <summary>
    /// Undelivered messages, in the order they were logged.
    /// </summary>
    private readonly Collection<LogParameters> logMessages = [];

    public Logger(LogSource source, CancellationToken cancellationToken)
    {
        this.source = source;

        this.sender = new Sender(Constants.SocketPath, cancellationToken);
    }

    public async Task ErrorAsync(string message)
    {
        var parameters = new LogParameters(this.source, LogLevel.Error, DateTimeOffset.Now, message);

        LogToConsole(parameters);

        // The error is queued before the flush, so it goes out behind any older cached messages.
        this.logMessages.Add(parameters);

        await this.TrySendCachedMessagesAsync();
    }

    public async Task WarnAsync(string message)
    {
        var parameters = new LogParameters(this.source, LogLevel.Warn, DateTimeOffset.Now, message);

        LogToConsole(parameters);

        try
        {
            // A successful direct send reaches the receiver ahead of older cached messages, which
            // are flushed afterwards.
            _ = await this.sender.SendAsync(RequestSerializer.SerializeRequest<LogParameters, Shared.Models.Response>(parameters));

            await this.TrySendCachedMessagesAsync();
        }
        catch (Exception)
        {
            // daemon not up
            this.logMessages.Add(parameters);
        }
    }

    public async Task InfoAsync(string message)
    {
        var parameters = new LogParameters(this.source, LogLevel.Info, DateTimeOffset.Now, message);

        LogToConsole(parameters);

        try
        {
            _ = await this.sender.SendAsync(RequestSerializer.SerializeRequest<LogParameters, Shared.Models.Response>(parameters));

            await this.TrySendCachedMessagesAsync();
        }
        catch (Exception)
        {
            // daemon not up
            this.logMessages.Add(parameters);
        }
    }

    private static void LogToConsole(LogParameters parameters)
    {
        Console.WriteLine($"[{parameters.Level}] {parameters.Date:s}: {parameters.Message}");
    }

    /// <summary>
    /// Sends cached messages in order and stops at the first failure. Sent messages are removed and
    /// the rest are kept. Example: with a cache of a, b, c where b fails, the cache is left holding
    /// b, c.
    /// </summary>
    private async Task TrySendCachedMessagesAsync()
    {
        var remainingMessages = this.logMessages.ToList();

        foreach (var logMessage in this.logMessages)
        {
            try
            {
                _ = await this.sender.SendAsync(RequestSerializer.SerializeRequest<LogParameters, Shared.Models.Response>(logMessage));

                _ = remainingMessages.Remove(logMessage);
            }
            catch (Exception)
            {
                // daemon not up
                break;
            }
        }

        this.logMessages.Clear();

        this.logMessages.AddRange(remainingMessages);
    }
}
