/*
 * Builds the whole NLog setup in code and returns an ILogging handle. Four targets are created: an
 * in-memory buffer and the console, which get every level; a daily log file, which gets Warn and
 * above; and a daily verbose file, which gets every level. The static constructor registers the
 * custom target and renderers, then parses the shared layout; the layout needs those renderer
 * names to resolve. The returned handle exposes the in-memory buffer, and disposing it shuts NLog
 * down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NLog;
using NLog.Layouts;
using NLog.LayoutRenderers;
using NLog.Targets;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Infrastructure.Logging;

public static class LoggingConfigurator
{
    private const string TargetNameDebugger = "debugger";

    private const string TargetNameDefault = "default";
    private const string TargetNameVerbose = "verbose";
    private const string TargetNameDiagnostic = "diagnostic";

    private static readonly DirectoryInfo LogDirectory;
    private static readonly SimpleLayout Formatting;

    /// <summary>
    /// Registration must come before Formatting is built, because the layout refers to "scdate" and
    /// "scusername".
    /// </summary>
    static LoggingConfigurator()
    {
        LimitedMemoryTarget.Register();
        LayoutRenderer.Register<SmartClientDateLayoutRenderer>("scdate");
        LayoutRenderer.Register<SmartClientUserNameLayoutRenderer>("scusername");

        // Log files go into a ".smartclient/log" folder under the user's profile directory.
        LogDirectory = new(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".smartclient", "log"));
        // The level is upper-cased and left-aligned in five characters, and the thread id is
        // right-aligned in five. For example, a line reads "<UTC time> [WARN |   12] <user>:
        // <message>".
        Formatting = new("${scdate} [${pad:padding=-5:inner=${level:uppercase=true}}|${pad:padding=5:inner=${threadId}}] ${scusername}: ${message}");
    }

    public static ILogging StartLogging()
    {
        var configuration = new NLog.Config.LoggingConfiguration();

        // This buffer is also handed to the returned Logging object, which is how
        // DiagnosticLogMessages reads the same lines NLog writes.
        var limitedMemoryTarget = new LimitedMemoryTarget { Name = TargetNameDiagnostic, Layout = Formatting, LineLimit = 10000 };
        configuration.AddTarget(target: limitedMemoryTarget);

        configuration.AddRule(minLevel: LogLevel.Trace, maxLevel: LogLevel.Fatal, targetName: TargetNameDiagnostic);

        var consoleTarget = new ConsoleTarget { Name = TargetNameDebugger };
        configuration.AddTarget(target: consoleTarget);

        configuration.AddRule(minLevel: LogLevel.Trace, maxLevel: LogLevel.Fatal, targetName: TargetNameDebugger);

        // One file per UTC day, named by the short date; only Warn, Error and Fatal reach it.
        var logFilePath = new SimpleLayout(LogDirectory.FullName + "/${shortdate:universalTime=True}.log");
        var fileTarget = new FileTarget { Name = TargetNameDefault, Layout = Formatting, FileName = logFilePath };
        configuration.AddTarget(target: fileTarget);

        configuration.AddRule(minLevel: LogLevel.Warn, maxLevel: LogLevel.Fatal, targetName: TargetNameDefault);

        // A separate daily file with the same naming plus ".verbose" receives every level from
        // Trace up.
        var logVerboseFilePath = new SimpleLayout(LogDirectory.FullName + "/${shortdate:universalTime=True}.verbose.log");
        var fileVerboseTarget = new FileTarget { Name = TargetNameVerbose, Layout = Formatting, FileName = logVerboseFilePath };
        configuration.AddTarget(target: fileVerboseTarget);

        configuration.AddRule(minLevel: LogLevel.Trace, maxLevel: LogLevel.Fatal, targetName: TargetNameVerbose);

        // Assigning the configuration replaces any previous NLog configuration in the process.
        LogManager.Configuration = configuration;
        return new Logging(logger: LogManager.GetLogger(name: "SmartClient"), limitedMemoryTarget: limitedMemoryTarget);
    }

    /// <summary>
    /// Ties the named logger to the in-memory target so both can be handed out through one
    /// disposable object.
    /// </summary>
    private sealed class Logging : ILogging
    {
        private readonly LimitedMemoryTarget limitedMemoryTarget;

        public Logging(Logger logger, LimitedMemoryTarget limitedMemoryTarget)
        {
            logger.ThrowIfNull();
            limitedMemoryTarget.ThrowIfNull();
            Logger = logger;
            this.limitedMemoryTarget = limitedMemoryTarget;
        }

        public IEnumerable<string> DiagnosticLogMessages => limitedMemoryTarget.Logs;

        public ILogger Logger { get; init; }

        /// <summary>
        /// Shutdown is global: it flushes and closes every NLog target in the process, not just
        /// this logger's.
        /// </summary>
        public void Dispose() => LogManager.Shutdown();
    }
}
