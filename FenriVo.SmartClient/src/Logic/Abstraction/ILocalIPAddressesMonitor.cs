namespace FenriVo.SmartClient.Logic.Abstraction
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using JetBrains.Annotations;
    using FenriVo.SmartClient.Logic.Events;

    /// <summary>
    /// Monitors ip addresses of this machine with received based timer.
    /// </summary>
    [PublicAPI("Allows monitoring ip addresses of this machine.")]
    public interface ILocalIPAddressesMonitor
    {
        /// <summary>
        /// Occurs when addresses change.
        /// </summary>
        event EventHandler<ILocalIPAddressesMonitor, EventArgs> AddressesChanged;

        /// <summary>Gets the addresses.</summary>
        IReadOnlyCollection<IPAddress> Addresses { get; }
    }
}
