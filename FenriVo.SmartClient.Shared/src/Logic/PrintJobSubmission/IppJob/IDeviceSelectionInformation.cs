/*
 * What the device selection window shows: the job details, the selectable printers and the window
 * parameters.
 */
using System.Collections.Generic;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;

public interface IDeviceSelectionInformation
{
    public IJobDetails JobDetails { get; }
    public IReadOnlyList<ISelectablePrinter> SelectablePrinters { get; }
    public IDeviceSelectionWindowParameters Parameters { get; }
}
