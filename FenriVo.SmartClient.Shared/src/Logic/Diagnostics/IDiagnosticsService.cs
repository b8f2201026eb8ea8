/*
 * Diagnostics contract: start or stop receiving diagnostics configuration, and build a log file
 * (possibly null) or a zip file that also takes version text.
 */
using System.Threading.Tasks;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;

namespace FenriVo.SmartClient.Shared.Logic.Diagnostics;

public interface IDiagnosticsService
{
    void StartReceiveDiagnosticsConfiguration();

    void StopReceiveDiagnosticsConfiguration();

    Task<IDiagnosticsFile?> BuildLogFileAsync(ILogging logging);

    Task<IDiagnosticsFile> BuildZipFileAsync(ILogging logging, string versionInformation);
}
