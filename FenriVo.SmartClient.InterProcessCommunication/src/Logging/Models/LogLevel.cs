/*
 * Severity of a log message; the EnumMember values keep the member names as the serialized
 * strings.
 */
using System.Runtime.Serialization;

namespace FenriVo.SmartClient.InterProcessCommunication.Logging.Models;

public enum LogLevel
{
    [EnumMember(Value = nameof(LogLevel.Error))]
    Error,
    [EnumMember(Value = nameof(LogLevel.Warn))]
    Warn,
    [EnumMember(Value = nameof(LogLevel.Info))]
    Info
}
