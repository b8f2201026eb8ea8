/*
 * Device selection dialog options. The type parameter only separates configurations by printer
 * type; no member uses it.
 */
using System.Collections.Immutable;

namespace FenriVo.SmartClient.Shared.Logic.Devices;

public interface IDeviceSelectionConfiguration<TDeviceType> where TDeviceType : class, ISelectablePrinter
{
    public bool ShowSecurePrint { get; }

    public bool AlwaysShowDialog { get; }
}
