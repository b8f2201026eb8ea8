/*
 * Wraps a device's location description string in its own type, built on the comparable wrapper
 * base.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using System.Diagnostics.CodeAnalysis;
using FenriVo.Utility.System;

public sealed class DeviceLocationDescription : StrongComparableReferenceType<string>
{
    public DeviceLocationDescription([NotNull] string value)
        : base(value)
    { }
}
