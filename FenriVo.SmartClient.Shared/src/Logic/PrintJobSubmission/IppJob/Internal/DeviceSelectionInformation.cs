/*
 * Immutable bundle of the job details, the candidate printers and the window parameters used for
 * device selection. All three properties are required and init-only, so they must be set in the
 * object initializer.
 */
using System.Collections.Generic;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob.Internal;

public sealed class DeviceSelectionInformation : IDeviceSelectionInformation
{
    public required IJobDetails JobDetails
    {
        get;
        init;
    }

    public required IReadOnlyList<ISelectablePrinter> SelectablePrinters
    {
        get;
        init;
    }

    public required IDeviceSelectionWindowParameters Parameters
    {
        get;
        init;
    }
}
