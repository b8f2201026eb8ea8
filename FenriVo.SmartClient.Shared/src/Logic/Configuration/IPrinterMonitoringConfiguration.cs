/*
 * Lists of printer names for secure input and for accounting only; Update replaces both lists
 * together.
 */
using System.Collections.Immutable;

namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface IPrinterMonitoringConfiguration
{
    IImmutableList<string> SecureInputPrinterNames { get; }

    IImmutableList<string> AccountingOnlyPrinterNames { get; }

    void Update(IImmutableList<string> securePrinterInputNames, IImmutableList<string> accountingOnlyPrinterNames);
}
