/*
 * Wraps a device model name string in its own type; ContainsIgnoreCase tests for a substring,
 * ignoring case under invariant culture rules.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using System;
using FenriVo.Utility.System;

public sealed class DeviceModelName : StrongComparableReferenceType<string>
{
    public DeviceModelName(string value)
        : base(value)
    { }

    public bool ContainsIgnoreCase(string value)
    {
        ObjectExtensions.ThrowIfNull(value);

        return this.Value.Contains(value, StringComparison.InvariantCultureIgnoreCase);
    }
}
