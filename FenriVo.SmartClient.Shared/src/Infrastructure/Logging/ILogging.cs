/*
 * Gives access to the application logger and to the recent log lines kept in memory; disposing it
 * ends logging.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace FenriVo.SmartClient.Shared.Infrastructure.Logging;

public interface ILogging : IDisposable
{
    ILogger Logger { get; }

    IEnumerable<string> DiagnosticLogMessages { get; }
}
