/*
 * Holds a serial number that is upper-cased with invariant culture after null or whitespace-only
 * input is rejected, so "ab12" and "AB12" store the same text.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

using System;
using System.Diagnostics.CodeAnalysis;
using FenriVo.Utility.System;

public sealed class DeviceSerialNumber : StrongReferenceType<string>
{
    public DeviceSerialNumber(string value)
        : base(StringExtensions.ThrowIfNullOrWhiteSpace(value).ToUpperInvariant())
    {
    }

    public bool ContainsIgnoreCase(string value)
    {
        ObjectExtensions.ThrowIfNull(value);

        return this.Value.Contains(value, StringComparison.InvariantCultureIgnoreCase);
    }
}
