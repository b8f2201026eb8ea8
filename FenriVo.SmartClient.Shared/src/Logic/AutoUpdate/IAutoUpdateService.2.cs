/*
 * Update checking and installation. The checking state is reported through the availability flag
 * and two events, and installing can succeed, fail or be postponed.
 */
using System;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.AutoUpdate;

public interface IAutoUpdateService
{
    event EventHandler<AutoUpdateStatusChangedEventArgs>? AutoUpdateStatusChanged;

    event EventHandler<AutoUpdateStartedEventArgs>? AutoUpdateStarted;

    bool IsUpdateAvailable { get; }

    void StartCheckForUpdate();

    Task<bool> TryInstallUpdateAsync();

    Task DelayInstallAsync();
}
