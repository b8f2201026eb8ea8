/*
 * Backs a device selection window: selection information arrives as an observable value, and the
 * outcome is read and written through Result.
 */
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel;

public interface IDeviceSelectionViewModel
{
    IValue<IDeviceSelectionInformation> Information { get; }

    DeviceSelectionWindowResult Result { get; set; }
    Command SelectCommand { get; }
}
