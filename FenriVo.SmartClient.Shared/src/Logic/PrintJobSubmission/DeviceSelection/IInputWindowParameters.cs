/*
 * Input window parameters: the window state and the entered value.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public interface IInputWindowParameters : IDeviceSelectionWindowParameters
{
    InputWindowState State { get; }
    string InputValue { get; }
}
