/*
 * Device selection data for design time: Information is required, so it must be set in an object
 * initializer. Result can be set freely, and SelectCommand is null.
 */
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel.DesignTime;

public sealed class DeviceSelectionViewModel : IDeviceSelectionViewModel
{
    public required IValue<IDeviceSelectionInformation> Information { get; init; }
    public DeviceSelectionWindowResult? Result { get; set; }
    public Command SelectCommand => null!;
}
