/*
 * Event payload with two shapes, built only through its static members: an empty one where both
 * delay and version are null, and one with a required non-null version plus an optional delay.
 */
namespace FenriVo.SmartClient.Shared.Logic.AutoUpdate;

using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.Utility.System;
using System;

public sealed class AutoUpdateStatusChangedEventArgs : EventArgs
{
    private AutoUpdateStatusChangedEventArgs(TimeSpan? silentUpdateDelay, SmartClientPackageVersion newVersion)
    {
        SilentUpdateDelay = silentUpdateDelay;
        NewVersion = newVersion;
    }

    /// <summary>
    /// Builds a new instance on every read, so compare its values rather than references.
    /// </summary>
    public static AutoUpdateStatusChangedEventArgs NoUpdateAvailable => new(default, default);

    public static AutoUpdateStatusChangedEventArgs UpdateAvailable(TimeSpan? silentUpdateDelay, SmartClientPackageVersion version)
    {
        version.ThrowIfNull();
        return new(silentUpdateDelay, version);
    }

    public TimeSpan? SilentUpdateDelay { get; }
    
    public SmartClientPackageVersion NewVersion { get; }
}
