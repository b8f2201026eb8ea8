using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection.Internal;

/// <summary>
/// Parameters telling the <see cref="DeviceSelectionService"/> what functionality we want the window to show, 
/// and the state of the various UI bits and pieces.
/// </summary>
public sealed class DeviceSelectionParameters : IDeviceSelectionParameters, IDeviceSelectionWindowParameters
{
    /// <summary>
    /// The state of the device selection.
    /// </summary>
    public DeviceSelectionState State { get; init; }

    /// <summary>
    /// If we should enable the secure print button in the main device selection window,
    /// enabling the user to submit the job as secure print.
    /// </summary>
    public bool AddSecurePrint { get; init; }

    /// <summary>
    /// If we should display the 'Remember selection' checkbox or not.
    /// </summary>
    public bool AllowRememberSelection { get; init; }

    /// <summary>
    /// If we should exclude a particular device from the list.
    /// </summary>
    public DeviceId? ExcludedPrinterId { get; init; }

    /// <summary>
    /// A device ID the device selection service can elect to mark as the recently selected ID and
    /// select it in the UI.
    /// </summary>
    public DeviceId? RecentSelectedPrinterId { get; init; }
}
