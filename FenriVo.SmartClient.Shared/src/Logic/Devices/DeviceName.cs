/*
 * Gives a device's name string its own distinct comparable type.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using FenriVo.Utility.System;

public sealed class DeviceName : StrongComparableReferenceType<string>
{
    public DeviceName(string value)
        : base(value)
    { }
}
