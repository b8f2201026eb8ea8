/*
 * Immutable carrier for a device-selection outcome: a state, two flags and two optional printer
 * ids, all set once in the constructor and exposed read-only through
 * IDeviceSelectionConfiguration.
 */
namespace FenriVo.SmartClient.Logic.Implementation.IppJob
{
    using FenriVo.SmartClient.Logic.Abstraction.IppJob;
    using FenriVo.SmartClient.Logic.Immutable;
    using System;

    public sealed class DeviceSelectionConfiguration : IDeviceSelectionConfiguration
    {
        /// <summary>
        /// Stores each argument unchanged with no checks, so either nullable printer id may be
        /// null.
        /// </summary>
        public DeviceSelectionConfiguration(
            DeviceSelectionState state,
            bool addSecurePrint,
            bool allowRememberSelection,
            Guid? excludedPrinterId,
            Guid? recentSelectedPrinterId)
        {
            State = state;
            AddSecurePrint = addSecurePrint;
            AllowRememberSelection = allowRememberSelection;
            ExcludedPrinterId = excludedPrinterId;
            RecentSelectedPrinterId = recentSelectedPrinterId;
        }

        public DeviceSelectionState State { get; }

        public bool AddSecurePrint { get; }

        public bool AllowRememberSelection { get; }

        public Guid? ExcludedPrinterId { get; }

        public Guid? RecentSelectedPrinterId { get; }
    }
}
