/*
 * Wraps a manufacturer name string in its own type and adds a substring test that ignores case
 * under invariant culture rules.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using System;
using FenriVo.Utility.System;

public sealed class DeviceManufacturer : StrongComparableReferenceType<string>
{
    public DeviceManufacturer(string value)
        : base(value)
    { }

    /// <summary>
    /// Returns a new instance on every read, so callers never share one object.
    /// </summary>
    public static DeviceManufacturer Canon => new DeviceManufacturer("Canon");

    public bool ContainsIgnoreCase(string value)
    {
        ObjectExtensions.ThrowIfNull(value);

        return this.Value.Contains(value, StringComparison.InvariantCultureIgnoreCase);
    }
}
