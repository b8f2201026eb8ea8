/*
 * Device-selection dialog model: job information arrives as an IValue, while Action,
 * SelectedDeviceId and a nullable TimeToRememberChoice are writable, beside SelectCommand.
 */
using System;
using FenriVo.SmartClient.Logic.Abstraction.IppJob;
using FenriVo.SmartClient.Logic.Immutable;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.ViewModel.Abstraction
{
    public interface IDeviceSelectionViewModel
    {
        IValue<IJobInformation> JobInformation { get; }

        DeviceSelectionAction Action { get; set; }

        Guid SelectedDeviceId { get; set; }

        TimeSpan? TimeToRememberChoice { get; set; }

        Command SelectCommand { get; }
    }
}
