namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

/// <summary>
/// A base class for the result of displaying one of the windows involved in the device selection dialog.
/// </summary>
public abstract class DeviceSelectionWindowResult
{
    /// <summary>
    /// Protected constructor to prevent external inheritance.
    /// </summary>
    protected DeviceSelectionWindowResult()
    {
    }
}
