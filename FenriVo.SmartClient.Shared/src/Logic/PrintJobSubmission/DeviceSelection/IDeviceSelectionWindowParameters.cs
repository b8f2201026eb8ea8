namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

/// <summary>
/// Marks the parameters of a window that the device selection shows: the selection itself, a
/// message or an input.
/// </summary>
public interface IDeviceSelectionWindowParameters
{
}
