/*
 * Gives device identifiers, stored as a Guid, their own distinct type.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using System;
using FenriVo.Utility.System;

public sealed class DeviceId : StrongGuid<DeviceId>
{
    public DeviceId(Guid value)
        : base(value)
    { }
}
