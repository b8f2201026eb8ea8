/*
 * Device selection window parameters: the state, the secure-print and remember options, and the
 * excluded and recently selected printer ids.
 */
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public interface IDeviceSelectionParameters : IDeviceSelectionWindowParameters
{
    DeviceSelectionState State { get; }

    bool AddSecurePrint { get; }
    bool AllowRememberSelection { get; }
    DeviceId ExcludedPrinterId { get; }
    DeviceId RecentSelectedPrinterId { get; }
}
