using FenriVo.SmartClient.Shared.Logic.Configuration;

namespace FenriVo.SmartClient.Shared.Logic.AutoUpdate;

/// <summary>
/// Notifies about available auto updates. Can trigger download and installation.
/// </summary>
public interface IAutoUpdateService {
    /// <summary>
    /// Occurs when the availability of an update has been determined.
    /// </summary>
    event EventHandler<AutoUpdateStatusChangedEventArgs>? AutoUpdateStatusChanged;

    /// <summary>
    /// Occurs when auto-update started automatically or manually; triggered by <see cref="TryInstallUpdateAsync"/>.
    /// </summary>
    event EventHandler<AutoUpdateStartedEventArgs>? AutoUpdateStarted;

    /// <summary>
    /// Gets whether an update file to <see cref="TryInstallUpdateAsync"/> exists locally.
    /// </summary>
    bool IsUpdateAvailable { get; }



    /// <summary>
    /// Triggers update retrieval, including downloading packages and handling mount point.
    /// </summary>
    void StartCheckForUpdate();

    /// <summary>
    /// Triggers install of received ISO file.
    /// </summary>
    Task<bool> TryInstallUpdateAsync();

    /// <summary>
    /// Triggers install of received ISO file when the smart client is started the next time.
    /// </summary>
    Task DelayInstallAsync();
}
