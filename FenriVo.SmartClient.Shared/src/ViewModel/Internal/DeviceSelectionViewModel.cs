/*
 * Relays the user's choice in the device selection window back to a callback service. The
 * constructor copies the service's current selection information into Information and clears
 * Result. Whenever the service raises DeviceSelectionInformationChanged, both are refreshed, so a
 * result left over from an earlier request is not sent along with new information. The view sets
 * Result, and SelectCommand dispatches it by its runtime type to the matching callback, each
 * tagged with the current job's Id.
 */
using System;
using System.Linq;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using FenriVo.Utility.System;
using FenriVo.ViewModel.ComponentModel;
using FenriVo.ViewModel.Input;

namespace FenriVo.SmartClient.Shared.ViewModel.Internal;

internal sealed class DeviceSelectionViewModel : IDeviceSelectionViewModel
{
    private readonly IDeviceSelectionWindowCallbackService deviceSelectionWindowCallbackService;

    public DeviceSelectionViewModel(IDeviceSelectionWindowCallbackService deviceSelectionWindowCallbackService)
    {
        deviceSelectionWindowCallbackService.ThrowIfNull(nameof(deviceSelectionWindowCallbackService));

        this.deviceSelectionWindowCallbackService = deviceSelectionWindowCallbackService;
        InitCallbackParameters();
        Information = new Value<IDeviceSelectionInformation>(
            deviceSelectionWindowCallbackService.DeviceSelectionInformation);

        this.deviceSelectionWindowCallbackService.DeviceSelectionInformationChanged +=
            (sender, args) =>
            {
                Information.Value = this.deviceSelectionWindowCallbackService.DeviceSelectionInformation;
                InitCallbackParameters();
            };
        SelectCommand = new(ExecuteSelect);
    }

    public IValue<IDeviceSelectionInformation> Information { get; }

    public DeviceSelectionWindowResult? Result { get; set; }

    public Command SelectCommand { get; }

    /// <summary>
    /// Clearing Result means a choice made against earlier information cannot be submitted.
    /// </summary>
    private void InitCallbackParameters() => Result = null;

    private void ExecuteSelect(object? obj)
    {
        switch (Result)
        {
            case DeviceSelectionResult deviceSelectionResult:
                // Only DirectPrint looks up the printer; all other actions pass null. First throws
                // if no selectable printer has the selected Id, so that Id must come from the
                // current list.
                ISelectablePrinter? selectedPrinter = deviceSelectionResult.Action == DeviceSelectionAction.DirectPrint
                    ? Information.Value.SelectablePrinters.First(p => p.Id == deviceSelectionResult.SelectedDeviceId)
                    : null;

                deviceSelectionWindowCallbackService.DeviceSelectionCallback(
                    deviceSelectionResult.Action,
                    Information.Value.JobDetails.Id,
                    selectedPrinter,
                    deviceSelectionResult.TimeToRememberChoice);
                break;

            case MessageWindowResult messageWindowResult:
                deviceSelectionWindowCallbackService.MessageWindowCallback(
                    messageWindowResult.Action,
                    Information.Value.JobDetails.Id);
                break;

            case InputWindowResult inputWindowResult:
                deviceSelectionWindowCallbackService.InputWindowCallback(
                    inputWindowResult.Action,
                    inputWindowResult.InputValue,
                    Information.Value.JobDetails.Id);
                break;

            // A null Result or any other result type throws InvalidOperationException, so the
            // command must not run before the view sets Result.
            default:
                throw new InvalidOperationException();
        }
    }
}
