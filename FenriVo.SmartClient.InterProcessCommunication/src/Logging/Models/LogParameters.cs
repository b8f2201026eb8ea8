/*
 * Payload of a LogMessage request: the source, level, timestamp and text of one log line. Logger
 * builds it, and the receiving side reads it back from JSON.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;

namespace FenriVo.SmartClient.InterProcessCommunication.Logging.Models;

[Action(Action.LogMessage)]
public sealed class LogParameters : RequestParameters
{
    public LogParameters(LogSource source, LogLevel level, DateTimeOffset date, string message)
    {
        this.Source = source;
        this.Level = level;
        this.Date = date;
        this.Message = message;
    }

    /// <summary>
    /// Json.NET uses this to create the object before it fills the private setters.
    /// </summary>
    [JsonConstructor]
    private LogParameters()
    {
    }

    [JsonProperty(nameof(Source))]
    public LogSource Source { get; private set; }

    [JsonProperty(nameof(Level))]
    public LogLevel Level { get; private set; }

    [JsonProperty(nameof(Date))]
    public DateTimeOffset Date { get; private set; }

    /// <summary>
    /// Deserialization fails if Message is absent.
    /// </summary>
    [JsonProperty(nameof(Message), Required = Required.Always)]
    public string Message { get; private set; }
}
