/*
 * Inputs to device selection: a DeviceSelectionState, two flags, and two nullable printer Guids
 * that may be absent.
 */
using FenriVo.SmartClient.Logic.Immutable;

namespace FenriVo.SmartClient.Logic.Abstraction.IppJob
{
    public interface IDeviceSelectionConfiguration
    {
        DeviceSelectionState State { get; }

        bool AddSecurePrint { get; }

        bool AllowRememberSelection { get; }

        System.Guid? ExcludedPrinterId { get; }

        System.Guid? RecentSelectedPrinterId { get; }
    }
}
