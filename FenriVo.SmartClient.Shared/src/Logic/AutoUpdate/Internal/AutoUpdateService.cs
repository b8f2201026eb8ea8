/*
 * Finds, downloads and installs client updates on macOS. StartCheckForUpdate runs one background
 * check: it waits for peer registration, ejects a leftover mounted volume and asks the server
 * whether an update exists. It reuses the ISO in ~/.smartclient if its SHA-256 matches, or
 * downloads a new one, then raises AutoUpdateStatusChanged. A silent update starts a countdown
 * that later calls TryInstallUpdateAsync, which callers can also invoke. That method queries the
 * server again, checks the hash and mounts the ISO. It asks the updater daemon over a socket for
 * an unattended install, or else opens the installer package.
 */
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Sockets;
using FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon;
using FenriVo.SmartClient.InterProcessCommunication.UpdaterDaemon.Models;
using FenriVo.Utility.System;
using FenriVo.Utility.System.IO;
using FenriVo.SmartClient.Shared.Infrastructure;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Peer;
using System.Net.Sockets;

using System.Diagnostics;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using NLog;

namespace FenriVo.SmartClient.Shared.Logic.AutoUpdate.Internal;



internal sealed class AutoUpdateService : ManagedResource, IAutoUpdateService {
    private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineAuthenticatedServer;
    private readonly IGlobalConfiguration globalConfiguration;
    private readonly ILocalPeerConfiguration localPeerConfiguration;
    private readonly IPeerRegistrationService peerRegistrationService;
    private readonly ILogger logger;

    /// <summary>
    /// Cancels all background work, server requests and polling waits; it is cancelled only in
    /// DisposeManaged.
    /// </summary>
    private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
    /// <summary>
    /// Stops only the silent-update countdown. TryInstallUpdateAsync, DelayInstallAsync and
    /// disposal cancel it, and it is never replaced, so it stays cancelled for the life of the
    /// service.
    /// </summary>
    private readonly CancellationTokenSource delayCancellation = new CancellationTokenSource();

    /// <summary>
    /// Set once by StartCheckForUpdate and never cleared, so only one check runs per instance.
    /// </summary>
    private Task? checkForUpdateTask;
    /// <summary>
    /// Holds at most one countdown task and is cleared when the countdown is cancelled, so a later
    /// notification can start another.
    /// </summary>
    private Task? waitForUpdateDelayTask;
    /// <summary>
    /// Set only in NotifyAutoUpdateAvailable and never reset. An ISO left on disk by an earlier run
    /// does not count as available until a check in this run has matched or downloaded it.
    /// </summary>
    private bool hasReceivedUpdateInfo = false;



    /// <inheritdoc/>
    public event EventHandler<AutoUpdateStatusChangedEventArgs>? AutoUpdateStatusChanged;

    /// <inheritdoc/>
    public event EventHandler<AutoUpdateStartedEventArgs>? AutoUpdateStarted;

    /// <inheritdoc/>
    public bool IsUpdateAvailable {
        // Both conditions are needed: a confirmed update in this run, and the ISO still on disk.
        get => this.hasReceivedUpdateInfo && this.GetDownloadFile().Exists;
    }



    public AutoUpdateService(
        IUniflowOnlineAuthenticatedServer uniflowOnlineAuthenticatedServer, 
        IGlobalConfiguration globalConfiguration, 
        ILocalPeerConfiguration localPeerConfiguration, 
        IPeerRegistrationService peerRegistrationService,
        ILogger logger) {
        this.uniflowOnlineAuthenticatedServer = uniflowOnlineAuthenticatedServer;
        this.globalConfiguration = globalConfiguration;
        this.localPeerConfiguration = localPeerConfiguration;
        this.peerRegistrationService = peerRegistrationService;
        this.logger = logger;
    }



    /// <inheritdoc/>
    public void StartCheckForUpdate() {
        if (this.checkForUpdateTask is null) {
            // Task.Run gets the service token, so after disposal the check never starts.
            this.checkForUpdateTask = Task.Run(() => this.CheckForUpdateAsync(false), this.cancellation.Token);
        }
    }

    /// <inheritdoc/>
    public async Task<bool> TryInstallUpdateAsync() {
        // Delay until registration is completed.
        if (!this.peerRegistrationService.RegistrationStatus.IsComplete()) {
            // This wait is outside the try block, so a cancellation here reaches the caller as an
            // exception rather than as false.
            this.logger.Info("Delaying update install until SmartClient is registered.");
            await this.peerRegistrationService.NextRegistrationSucceededAsync(this.cancellation.Token);
        }

        try {
            // Without a downloaded ISO there is nothing to install, and listeners are told no
            // update is available.
            if (!this.GetDownloadFile().Exists) {
                this.AutoUpdateStatusChanged?.Invoke(this, AutoUpdateStatusChangedEventArgs.NoUpdateAvailable);
                return false;
            }

            // Cancel waiting for silent update.
            if (this.checkForUpdateTask is not null) {
                // Stops a pending silent countdown so it cannot start a second install; this is
                // skipped if no check was ever started.
                await this.delayCancellation.CancelAsync();
                this.waitForUpdateDelayTask = null;
            }

            this.logger.Info("Installing update.");
            // Stores false in the same setting that DelayInstallAsync sets to true.
            this.localPeerConfiguration.AutoUpdate.Update(false);

            // The server is asked again because the ISO may be stale. GetFileSha256Hash returns
            // Base64, so the server's Sha256 must be in the same form to match. Any mismatch
            // deletes the local file.
            AutoUpdateAvailabilityResponse availableUpdateInfo = await this.uniflowOnlineAuthenticatedServer.SendAutoUpdateAvailabilityRequestAsync(this.globalConfiguration.InstallerId, this.globalConfiguration.PackageVersion, this.cancellation.Token);
            if (availableUpdateInfo.IsUpToDate || availableUpdateInfo.UpdatePackage is null || this.GetFileSha256Hash(this.GetDownloadFile()) != availableUpdateInfo.UpdatePackage.Sha256) {
                // Local file does not fit remote update package.

                this.GetDownloadFile().Delete();
                this.AutoUpdateStatusChanged?.Invoke(this, AutoUpdateStatusChangedEventArgs.NoUpdateAvailable);
                return false;
            }

            if (!await this.TryMountIsoAsync()) {
                this.logger.Warn("Could not install update: failed to mount ISO file.");
                return false;
            }

            // AllowPrivilegeElevation is nullable; null counts as not allowed and goes straight to
            // the interactive path.
            if (availableUpdateInfo.AllowPrivilegeElevation == true) {
                // Try direct update.
                // It may fail due to missing privileges, show dialog in this case.
                if (await this.TryUnattendedUpdateAsync()) {
                    this.AutoUpdateStarted?.Invoke(this, new AutoUpdateStartedEventArgs(true));
                    this.logger.Info($"Unattended update has been started. Target version: {availableUpdateInfo.UpdatePackage.PackageVersion.Value}");
                    return true;
                }
            }

            // Fallback when the daemon declines, fails or elevation is not allowed. The package is
            // opened and the call does not wait for the installer to finish.
            await this.TryStartUpdaterAsync();
            this.AutoUpdateStarted?.Invoke(this, new AutoUpdateStartedEventArgs(false));
            this.logger.Info($"Interactive update has been started. Target version: {availableUpdateInfo.UpdatePackage.PackageVersion.Value}");
            return true;
        }
        catch (Exception exception) {
            // Any failure, including a cancellation inside the try block, is logged and reported
            // as false.
            this.logger.Error(exception, $"Could not install update: {exception.Message}");
        }

        return false;
    }

    /// <inheritdoc/>
    public async Task DelayInstallAsync() {
        // Cancel waiting for silent update.
        await this.delayCancellation.CancelAsync();
        // Cleared so that a later notification can start a fresh countdown task.
        this.waitForUpdateDelayTask = null;

        this.logger.Info($"Triggered install of update on next launch.");
        // Stores true in the setting that TryInstallUpdateAsync resets to false.
        this.localPeerConfiguration.AutoUpdate.Update(true);
    }

    protected override void DisposeManaged() {
        // Both sources are cancelled before the blocking waits so that the polling loops and
        // delays end quickly.
        this.cancellation.Cancel();
        this.delayCancellation.Cancel();

        this.checkForUpdateTask?.Wait();
        this.waitForUpdateDelayTask?.Wait();
    }



    /// <summary>
    /// Runs the full check. isSecondAttempt limits the socket-error retry below to one extra
    /// attempt.
    /// </summary>
    private async Task CheckForUpdateAsync(bool isSecondAttempt = false) {
        try {
            // Delay until registration is completed.
            if (!this.peerRegistrationService.RegistrationStatus.IsComplete()) {
                this.logger.Info("Delaying update check until SmartClient is registered.");

                while (!this.peerRegistrationService.RegistrationStatus.IsComplete()) {
                    // Registration is polled every 15 seconds; cancellation throws here and is
                    // handled by the OperationCanceledException catch.
                    await Task.Delay(TimeSpan.FromSeconds(15), this.cancellation.Token);
                }
            }

            this.logger.Info("Checking for available update...");

            // Ejects a volume left mounted by an earlier install. A false result is ignored and
            // the check goes on.
            await this.TryUnmountIsoAsync();

            AutoUpdateAvailabilityResponse availableUpdateInfo = await this.uniflowOnlineAuthenticatedServer.SendAutoUpdateAvailabilityRequestAsync(this.globalConfiguration.InstallerId, this.globalConfiguration.PackageVersion, this.cancellation.Token);
            // The countdown delay is kept only for silent updates. A null value means
            // WaitForUpdateDelayAsync returns at once and installation waits for an explicit call.
            TimeSpan? silentUpdateDelay = availableUpdateInfo.UpdateSilently == true ? availableUpdateInfo.AutomaticUpdateDelay : null;
            if (availableUpdateInfo.IsUpToDate || availableUpdateInfo.UpdatePackage is null) {
                this.logger.Info("The SmartClient is up-to-date.");

                // An up-to-date client has no use for an old ISO, so it is deleted.
                if (this.GetDownloadFile().Exists) {
                    this.GetDownloadFile().Delete();
                }
                this.AutoUpdateStatusChanged?.Invoke(this, AutoUpdateStatusChangedEventArgs.NoUpdateAvailable);
                return;
            }
            this.logger.Info("Update found.");

            // A matching file on disk avoids a new download. A freshly downloaded file is not
            // hashed here; TryInstallUpdateAsync checks it before mounting.
            if (this.GetDownloadFile().Exists && this.GetFileSha256Hash(this.GetDownloadFile()) == availableUpdateInfo.UpdatePackage.Sha256) {
                this.logger.Info("Available update matches download on disk.");
                this.NotifyAutoUpdateAvailable(silentUpdateDelay, availableUpdateInfo.UpdatePackage.PackageVersion);
                return;
            }
            this.logger.Info("Downloading update...");

            if (await this.TryDownloadUpdateAsync(availableUpdateInfo.UpdatePackage.InstallerId, availableUpdateInfo.UpdatePackage.PackageVersion)) {
                this.logger.Info("Downloaded update.");
                this.NotifyAutoUpdateAvailable(silentUpdateDelay, availableUpdateInfo.UpdatePackage.PackageVersion);
                return;
            }
            this.logger.Info("Could not download update, trying again on next startup.");
            // A failed download is reported as no update available; nothing here retries it.
            this.AutoUpdateStatusChanged?.Invoke(this, AutoUpdateStatusChangedEventArgs.NoUpdateAvailable);
        }
        catch ( RemoteServerException exception ) when ( exception.IsOrContainsExceptionOfType<SocketException>() && !isSecondAttempt ) {
            this.logger.Error(exception, $"Could not check for update: {exception.Message}. Trying again in 1 minute.");
            try {
                await Task.Delay(TimeSpan.FromMinutes(1), this.cancellation.Token);
            }
            catch (OperationCanceledException) {
                this.logger.Info($"Auto Update check has been interrupted by signalled program exit.");
                return;
            }
            // Recursion with true caps the work at two attempts.
            await this.CheckForUpdateAsync(true);
        }
        catch (OperationCanceledException) {
            this.logger.Info($"Auto Update check has been interrupted by signalled program exit.");
        }
        catch (Exception exception) {
            this.logger.Error(exception, $"Could not check for update: {exception.Message}.");
        }
    }

    private void NotifyAutoUpdateAvailable(TimeSpan? silentUpdateDelay, SmartClientPackageVersion packageVersion) {
        // This flag lets IsUpdateAvailable report true from now on.
        this.hasReceivedUpdateInfo = true;

        // A countdown starts only if none is recorded. With a null delay the task ends at once but
        // stays in the field, so no later countdown starts until the field is cleared.
        if (this.waitForUpdateDelayTask is null) {
            this.waitForUpdateDelayTask = Task.Run(() => this.WaitForUpdateDelayAsync(silentUpdateDelay), this.cancellation.Token);
        }

        this.AutoUpdateStatusChanged?.Invoke(this, AutoUpdateStatusChangedEventArgs.UpdateAvailable(silentUpdateDelay, packageVersion));
    }

    private async Task WaitForUpdateDelayAsync(TimeSpan? silentUpdateDelay) {
        if (silentUpdateDelay is null) {
            return;
        }

        try {
            // Example: with a 10-minute delay the install starts 10 minutes after notification
            // unless an install or a delayed install cancels it first.
            await Task.Delay(silentUpdateDelay.Value, this.delayCancellation.Token);
        }
        catch (OperationCanceledException) {
            return;
        }

        // Catches a cancellation that arrives just as the delay completes.
        if (!this.delayCancellation.IsCancellationRequested) {
            await this.TryInstallUpdateAsync();
        }
    }

    private async Task<bool> TryDownloadUpdateAsync(SmartClientInstallerId updateInstallerId, SmartClientPackageVersion updatePackageVersion) {
        try {
            // A transaction token is required to download; a null token returns false without
            // logging.
            AutoUpdateTokenResponse transactionTokenResponse = await this.uniflowOnlineAuthenticatedServer.SendAutoUpdateTokenRequestAsync(updateInstallerId, updatePackageVersion, this.cancellation.Token);
            if (transactionTokenResponse.TransactionToken != null) {
                HttpResponseMessage autoUpdatePackageResponse = await this.uniflowOnlineAuthenticatedServer.SendAutoUpdatePackageDownloadRequestAsync(updateInstallerId, updatePackageVersion, transactionTokenResponse.TransactionToken, this.cancellation.Token);
                await using Stream autoUpdatePackage = await autoUpdatePackageResponse.Content.ReadAsStreamAsync();

                FileInfo outputFile = this.GetDownloadFile();
                // Create truncates an existing ISO. A copy that fails midway leaves a partial
                // file, which will not match the server hash in either check.
                await using FileStream outputStream = outputFile.Create();
                await autoUpdatePackage.CopyToAsync(outputStream);

                return true;
            }
        }
        catch (Exception exception) {
            this.logger.Error(exception, $"Could not download update: {exception.Message}.");
        }

        return false;
    }

    private async Task<bool> TryUnattendedUpdateAsync() {
        try {
            // The mounted package is hashed in the same Base64 form and sent with the request for
            // the daemon's use.
            string sha256 = this.GetFileSha256Hash(this.GetUpdaterFile());
            this.logger.Info($"Updater SHA256 determined to be {sha256}");

            Sender sender = new Sender(Constants.SocketPath, this.cancellation.Token);

            UnattendedUpdateParameters unattendedUpdateParameters = new UnattendedUpdateParameters(true, sha256);
            // A null or non-success response from the daemon yields false, and the caller falls
            // back to the interactive installer.
            Response? response = RequestSerializer.DeserializeResponse(await sender.SendAsync(RequestSerializer.SerializeRequest<UnattendedUpdateParameters, Response>(unattendedUpdateParameters)));

            this.logger.Info($"Sent update request to updater daemon, received response {response?.Status}");
            return response?.Status == Status.Success;
        }
        catch (Exception exception) {
            this.logger.Error(exception, $"Could not start unattended update: {exception.Message}");
        }

        return false;
    }

    /// <summary>
    /// Runs synchronously and returns a completed task; exceptions from Process.Start reach the
    /// catch in TryInstallUpdateAsync.
    /// </summary>
    private Task TryStartUpdaterAsync() {
        Process.Start(new ProcessStartInfo {
            WindowStyle = ProcessWindowStyle.Normal,
            CreateNoWindow = false,
            UseShellExecute = false,
            ErrorDialog = false,
            RedirectStandardError = false,
            FileName = "/usr/bin/open",
            Arguments = this.GetUpdaterFile().FullName
        });
        return Task.CompletedTask;
    }

    private async Task<bool> TryMountIsoAsync() {
        // If the package is already visible, an old volume is still mounted; it must be ejected
        // before the new ISO is opened.
        if (this.GetUpdaterFile().Exists && !await this.TryUnmountIsoAsync()) {
            this.logger.Info("Unable to unmount existing mount point.");
            return false;
        }

        FileInfo isoFile = GetDownloadFile();
        this.logger.Info($"Trying to mount {isoFile.FullName}");

        Process? mountProcess = Process.Start(new ProcessStartInfo {
            WindowStyle = ProcessWindowStyle.Normal,
            CreateNoWindow = false,
            UseShellExecute = false,
            ErrorDialog = false,
            RedirectStandardError = false,
            FileName = "/usr/bin/open",
            Arguments = isoFile.FullName
        });

        if (mountProcess is null) {
            this.logger.Warn($"Unable to execute the terminal command to mount {isoFile.FullName}.");
            return false;
        }

        // The exit of open is not taken as proof of mounting. The loop below polls for the package
        // for up to 10 × 500 ms = 5 seconds.
        await mountProcess.WaitForExitAsync(this.cancellation.Token);

        // On Mac, I hate writing this just as much as you hate reading it...
        this.logger.Info($"Waiting for {this.GetUpdaterFile().FullName} to exist.");
        for (int i = 0; i < 10 && !this.GetUpdaterFile().Exists; i++) {
            await Task.Delay(500, this.cancellation.Token);
        }

        if (this.GetUpdaterFile().Exists) {
            this.logger.Info($"Successfully mounted {isoFile.FullName}");
            return true;
        }

        this.logger.Warn($"Unable to access {this.GetUpdaterFile().FullName} after attempting to mount {isoFile.FullName}.");
        return false;
    }

    private async Task<bool> TryUnmountIsoAsync() {
        // Success is judged by whether the package file has disappeared, not by whether the volume
        // directory is still there.
        DirectoryInfo mountedIso = this.GetMountedIsoPath();

        // Nothing is mounted, which counts as a successful unmount.
        if (!mountedIso.Exists) {
            return true;
        }

        this.logger.Info($"Trying to unmount {mountedIso.FullName}");

        Process? unmountProcess = Process.Start(new ProcessStartInfo {
            WindowStyle = ProcessWindowStyle.Normal,
            CreateNoWindow = false,
            UseShellExecute = false,
            ErrorDialog = false,
            RedirectStandardError = false,
            FileName = "/usr/sbin/diskutil",
            Arguments = $"eject {mountedIso.FullName}"
        });

        if (unmountProcess is null) {
            this.logger.Warn($"Unable to execute the terminal command to unmount {mountedIso.FullName}.");
            return false;
        }

        await unmountProcess.WaitForExitAsync(this.cancellation.Token);

        // On Mac, I hate writing this just as much as you hate reading it...
        for (int i = 0; i < 10 && this.GetUpdaterFile().Exists; i++) {
            await Task.Delay(500, this.cancellation.Token);
        }

        if (!this.GetUpdaterFile().Exists) {
            this.logger.Info($"Successfully unmounted {mountedIso.FullName}");
            return true;
        }

        this.logger.Warn($"Still able to access {this.GetUpdaterFile().FullName} after attempting to unmount {mountedIso.FullName}.");
        return false;
    }

    private string GetFileSha256Hash(FileInfo file) {
        if (!file.Exists) {
            // Returns an empty string for a missing file, so it never matches a non-empty server
            // hash.
            return string.Empty;
        }

        using FileStream readStream = file.OpenRead();
        using System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create();
        // The 32-byte digest becomes a 44-character Base64 string, the form compared with the
        // server's Sha256 field.
        return Convert.ToBase64String(sha256.ComputeHash(readStream));
    }

    private FileInfo GetDownloadFile() {
        // The downloaded ISO lives in the .smartclient folder under the user's home directory.
        return this.GetDownloadedIsoPath().GetFile("AutoUpdatePackage.iso");
    }

    private FileInfo GetUpdaterFile() {
        // Whether this package exists is used throughout as the sign that the ISO is mounted.
        return this.GetMountedIsoPath().GetFile("SmartClientForMac.pkg");
    }

    private DirectoryInfo GetDownloadedIsoPath() {
        return new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".smartclient"));
    }

    private DirectoryInfo GetMountedIsoPath() {
        // Fixed mount point; mount and eject both depend on the volume appearing at this path.
        return new DirectoryInfo($"/Volumes/SmartClientMac");
    }
}
