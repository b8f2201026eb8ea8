/*
 * Gives a device's IPAddress its own type, distinct from plain addresses.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using System.Net;
using FenriVo.Utility.System;

public sealed class DeviceIpAddress : StrongReferenceType<IPAddress>
{
    public DeviceIpAddress(IPAddress value)
        : base(value)
    {
    }
}
