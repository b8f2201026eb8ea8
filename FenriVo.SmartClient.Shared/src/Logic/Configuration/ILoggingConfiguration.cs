namespace FenriVo.SmartClient.Shared.Logic.Configuration
{
    using JetBrains.Annotations;
    using NLog;

    /// <summary>
    /// Central interface for accessing log levels that are valid in general and in non-logging UI modes.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to get the effective default and GUI log level.")]
    public interface ILoggingConfiguration
    {
        /// <summary>
        /// Gets the "default" level from the "Settings" table that corresponds to termination mode.
        /// </summary>
        LogLevel Default { get; }

        /// <summary>
        /// Gets the "verbose" level from the "Settings" table that corresponds to normal/GUI mode.
        /// </summary>
        LogLevel Verbose { get; }
    }
}
