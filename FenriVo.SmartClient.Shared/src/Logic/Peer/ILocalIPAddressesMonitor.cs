/*
 * Tracks local IP addresses: Addresses holds the current collection, and AddressesChanged fires
 * when that collection changes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using FenriVo.SmartClient.Shared.Logic.Events;

namespace FenriVo.SmartClient.Shared.Logic.Peer;

public interface ILocalIPAddressesMonitor
{
    event Events.EventHandler<ILocalIPAddressesMonitor, EventArgs> AddressesChanged;
    IReadOnlyCollection<IPAddress> Addresses { get; }
}
