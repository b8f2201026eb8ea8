/*
 * Builds diagnostics packages for saving or upload, and keeps the logging switch in the
 * diagnostics configuration in step with the server. StartReceiveDiagnosticsConfiguration fetches
 * the configuration once and again after every peer registration, and each new fetch cancels one
 * still running; Stop and Dispose remove the subscription. The current cancellation source is used
 * by the fetch, by log writing and by each DiagnosticsFile built, and it is replaced whenever a
 * running fetch is cancelled. Log files go to a fresh random temp directory; the zip bundles that
 * log, a version file and both configuration files at a fixed temp path.
 */
namespace FenriVo.SmartClient.Shared.Logic.Diagnostics.Internal;

using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using FenriVo.SmartClient.Shared.Infrastructure.Utility;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.Utility.System;
using FenriVo.Utility.System.Threading;

internal sealed class DiagnosticsService : ManagedResource, IDiagnosticsService
{
    private readonly IPeerRegistrationService peerRegistrationService;
    private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
    private readonly IBlobStorageServer blobStorageServer;
    private readonly IPeerAuthorizationService peerAuthorizationService;
    private readonly IDiagnosticsConfiguration diagnosticsConfiguration;
    private readonly ISystemConfiguration systemConfiguration;
    private readonly ILogger logger;
    /// <summary>
    /// The most recent configuration fetch; StopTasks inspects it to decide whether anything needs
    /// cancelling.
    /// </summary>
    private Task? configurationTask;
    /// <summary>
    /// Replaced after each cancellation, so files built earlier keep the old, already cancelled
    /// token.
    /// </summary>
    private CancellationTokenSource cancellation = new();

    public DiagnosticsService(IPeerRegistrationService peerRegistrationService, IUniflowOnlineAuthenticatedServer uniflowOnlineServer, IBlobStorageServer blobStorageServer, IPeerAuthorizationService peerAuthorizationService, IDiagnosticsConfiguration diagnosticsConfiguration, ISystemConfiguration systemConfiguration, ILogger logger)
    {
        ObjectExtensions.ThrowIfNull(peerRegistrationService);
        ObjectExtensions.ThrowIfNull(uniflowOnlineServer);
        ObjectExtensions.ThrowIfNull(blobStorageServer);
        ObjectExtensions.ThrowIfNull(peerAuthorizationService);
        ObjectExtensions.ThrowIfNull(diagnosticsConfiguration);
        ObjectExtensions.ThrowIfNull(systemConfiguration);
        ObjectExtensions.ThrowIfNull(logger);

        this.peerRegistrationService = peerRegistrationService;
        this.uniflowOnlineServer = uniflowOnlineServer;
        this.blobStorageServer = blobStorageServer;
        this.peerAuthorizationService = peerAuthorizationService;
        this.diagnosticsConfiguration = diagnosticsConfiguration;
        this.systemConfiguration = systemConfiguration;
        this.logger = logger;
    }

    public void StartReceiveDiagnosticsConfiguration()
    {
        // Runs on the caller's thread until its first await; later fetches come from the
        // registration handler.
        this.configurationTask = this.AcquireConfigurationAsync();
        this.peerRegistrationService.RegistrationCompleted += this.PeerRegistrationCompleted;
    }

    public void StopReceiveDiagnosticsConfiguration()
    {
        this.peerRegistrationService.RegistrationCompleted -= this.PeerRegistrationCompleted;
        // Cancels a running fetch without waiting for it to finish.
        this.StopTasks(false);
    }

    public async Task<IDiagnosticsFile> BuildLogFileAsync(ILogging logging)
    {
        return new DiagnosticsFile(await this.CollectSmartClientLogAsync(logging), this.uniflowOnlineServer, this.blobStorageServer, this.cancellation.Token, this.logger);
    }

    public async Task<IDiagnosticsFile> BuildZipFileAsync(ILogging logging, string versionInformation)
    {
        return new DiagnosticsFile(await this.CollectAllDiagnosticsAsync(logging, versionInformation), this.uniflowOnlineServer, this.blobStorageServer, this.cancellation.Token, this.logger);
    }

    protected override void DisposeManaged()
    {
        this.peerRegistrationService.RegistrationCompleted -= this.PeerRegistrationCompleted;
        // Unlike Stop, disposal waits for a cancelled fetch to end.
        this.StopTasks(true);
    }

    private async Task AcquireConfigurationAsync()
    {
        // Without an access token no request is made and the stored configuration is left as it
        // is.
        if (!this.peerAuthorizationService.HasAccessToken)
        {
            this.logger.Info("Did not acquire diagnostics configuration: User not logged in.");
            return;
        }

        try
        {
            var diagnosticsConfigurationResponse = await this.uniflowOnlineServer.SendDiagnosticsConfigurationRequestAsync(this.cancellation.Token);
            this.diagnosticsConfiguration.Update(diagnosticsConfigurationResponse.IsLoggingEnabled);
        }
        catch (Exception ex)
        {
            // Cancellation is caught here too, so awaiting this task does not throw for it.
            this.logger.Error(ex, $"Error while acquiring diagnostics configuration: {ex.Message}");
        }
    }

    private async Task<FileInfo> CollectAllDiagnosticsAsync(ILogging logging, string version)
    {
        // A fixed name in the temp folder; ZipFile.Open in Create mode fails on an existing file,
        // hence the delete.
        var filePath = Path.Combine(Path.GetTempPath(), "SmartClientDiagnostics.zip");
        var file = new FileInfo(filePath);
        if (file.Exists)
        {
            file.Delete();
        }

        var smartClientDiagnosticsFile = await this.CollectSmartClientLogAsync(logging);
        var versionFile = CollectVersionInfo(version);

        using (var archive = ZipFile.Open(filePath, ZipArchiveMode.Create))
        {
            archive
                .Add(smartClientDiagnosticsFile)
                .Add(versionFile)
                .Add(this.systemConfiguration.GlobalConfigurationPath)
                .Add(this.systemConfiguration.PeerConfigurationPath);
        }

        // The log and version files are only needed inside the archive, so they are removed once
        // it is closed; the configuration files stay where they are.
        smartClientDiagnosticsFile.Delete();
        versionFile.Delete();
        return file;
    }

    private async Task<FileInfo> CollectSmartClientLogAsync(ILogging logging)
    {
        // A new random directory per call keeps log files from different calls apart, so disposing
        // one does not delete another.
        var filePath = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "SmartClientDiagnostics.log");
        var fileInfo = new FileInfo(filePath);

        try
        {
            using (TextWriter writer = fileInfo.CreateText())
            {
                foreach (var logMessage in logging.DiagnosticLogMessages)
                {
                    // On cancellation the partly written file is returned; leaving the using block
                    // still closes the writer.
                    if (this.cancellation.Token.IsCancellationRequested)
                    {
                        return fileInfo;
                    }

                    await writer.WriteLineAsync(logMessage);
                }
            }
        }
        catch (Exception ex)
        {
            // Write errors are logged and the file info is still returned, possibly for a partial
            // or missing file.
            this.logger.Error(ex, $"Exception when trying to write log to {filePath}: {ex.Message} {ex.InnerException?.Message}");
        }

        return fileInfo;
    }


    private FileInfo CollectVersionInfo(string version)
    {
        // CreateText overwrites any existing file at this fixed path.
        var fileInfo = new FileInfo(Path.Combine(Path.GetTempPath(), "SCfM_Version.txt"));
        using (var versionFile = fileInfo.CreateText())
        {
            versionFile.WriteLine(version);
        }

        return fileInfo;
    }

    /// <summary>
    /// Does nothing when no fetch exists or it has completed; the token source is then neither
    /// cancelled nor replaced.
    /// </summary>
    private void StopTasks(bool waitForFinish = true)
    {
        if (this.configurationTask is not null && !this.configurationTask.IsCompleted)
        {
            this.cancellation.Cancel();
            if (waitForFinish)
            {
                try
                {
                    // Waits for the cancelled fetch; a fetch queued by Task.Run whose token was
                    // cancelled before it started ends as cancelled, and that exception is
                    // swallowed here.
                    WithoutSynchronizationContext.AwaitSynchronously(() => this.configurationTask);
                }
                catch (OperationCanceledException)
                { }
            }

            // A fresh source lets the next fetch and later files start uncancelled.
            this.cancellation = new();
        }
    }

    private void PeerRegistrationCompleted(IPeerRegistrationService sender, EventArgs args)
    {
        // Must come before Task.Run so the new fetch receives the fresh token rather than the
        // cancelled one.
        this.StopTasks(true);
        this.configurationTask = Task.Run(this.AcquireConfigurationAsync, this.cancellation.Token);
    }
}
