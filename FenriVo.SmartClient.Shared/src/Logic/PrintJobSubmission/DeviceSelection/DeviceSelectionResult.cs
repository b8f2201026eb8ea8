using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

/// <summary>
/// Represents the result of the device selection dialog.
/// </summary>
public sealed class DeviceSelectionResult : DeviceSelectionWindowResult
{
    /// <summary>
    /// The action the user performed closing the dialog.
    /// </summary>
    public DeviceSelectionAction Action { get; init; }

    /// <summary>
    /// The ID of the device the user chose to submit the print job to.
    /// </summary>
    public DeviceId SelectedDeviceId { get; init; }

    /// <summary>
    /// The time to remember the device the print job should be submitted to.
    /// </summary>
    public TimeSpan? TimeToRememberChoice { get; init; }
}
