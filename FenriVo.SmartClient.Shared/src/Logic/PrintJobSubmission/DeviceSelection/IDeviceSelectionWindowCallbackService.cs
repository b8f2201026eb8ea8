/*
 * Receives the user's answers from the selection, message and input windows through three
 * callbacks, and publishes the current DeviceSelectionInformation with a change event.
 */
using System;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public interface IDeviceSelectionWindowCallbackService
{
    event Events.EventHandler<IDeviceSelectionWindowService, EventArgs> DeviceSelectionInformationChanged;
    IDeviceSelectionInformation? DeviceSelectionInformation { get; }

    /// <summary>
    /// The printer may be null, and timeToRememberChoice defaults to null when omitted. Each
    /// callback carries the JobId that ties the answer to its job.
    /// </summary>
    public void DeviceSelectionCallback(DeviceSelectionAction action, JobId jobId, ISelectablePrinter? printer, TimeSpan? timeToRememberChoice = null);
    public void MessageWindowCallback(MessageWindowAction action, JobId jobId);
    public void InputWindowCallback(MessageWindowAction action, string inputValue, JobId jobId);
}
