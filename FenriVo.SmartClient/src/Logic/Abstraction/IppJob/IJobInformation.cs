/*
 * Bundles one job's details, a read-only list of IPP printers and its device-selection
 * configuration.
 */
using System.Collections.Generic;
using FenriVo.SmartClient.Data.Configuration.Abstraction;

namespace FenriVo.SmartClient.Logic.Abstraction.IppJob
{
    public interface IJobInformation
    {
        IJobDetails Details { get; }

        IReadOnlyList<IIppPrinter> IppPrinters { get; }

        IDeviceSelectionConfiguration Configuration { get; }
    }
}
