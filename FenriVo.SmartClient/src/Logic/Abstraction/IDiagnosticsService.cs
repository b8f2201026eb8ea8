namespace FenriVo.SmartClient.Logic.Abstraction
{
    using System.Threading.Tasks;
    using JetBrains.Annotations;
    using FenriVo.SmartClient.Infrastructure.Logging;

    /// <summary>
    /// Provides diagnostics capabilities.
    /// </summary>
    [PublicAPI("Provides access to a log target and a diagnostics file.")]
    public interface IDiagnosticsService
    {
        /// <summary>
        /// Starts to receive the diagnostics configration via a timer. It shouldn't run always
        /// to minimize the amount of network traffic and it should run when the UI is displayed
        /// </summary>
        void StartReceiveDiagnosticsConfiguration();

        /// <summary>
        /// Stops to receive the diagnostics configration via a timer. It shouldn't run always
        /// to minimize the amount of network traffic and it should run when the UI is no longer displayed
        /// </summary>
        void StopReceiveDiagnosticsConfiguration();

        /// <summary>
        /// Builds the log file out of the log file target in memory.
        /// </summary>
        Task<IDiagnosticsFile> BuildLogFileAsync(LimitedMemoryTarget target);

        /// <summary>
        /// Builds the zip out of the log file target in memory and the added version file.
        /// </summary>
        Task<IDiagnosticsFile> BuildZipFileAsync(LimitedMemoryTarget target, string versionInformation);
    }
}
