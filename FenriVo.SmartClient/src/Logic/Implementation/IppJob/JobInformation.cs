/*
 * Bundles a job's details, its candidate IPP printers and the device-selection configuration into
 * one read-only IJobInformation; the constructor assigns the references as given without null
 * checks, so the printer list is the caller's own instance, not a copy.
 */
namespace FenriVo.SmartClient.Logic.Implementation.IppJob
{
    using FenriVo.SmartClient.Data.Configuration.Abstraction;
    using FenriVo.SmartClient.Logic.Abstraction.IppJob;
    using System.Collections.Generic;

    public sealed class JobInformation : IJobInformation
    {
        public JobInformation(IJobDetails details, IReadOnlyList<IIppPrinter> ippPrinters, IDeviceSelectionConfiguration configuration)
        {
            Details = details;
            IppPrinters = ippPrinters;
            Configuration = configuration;
        }

        public IJobDetails Details { get; }

        public IReadOnlyList<IIppPrinter> IppPrinters { get; }

        public IDeviceSelectionConfiguration Configuration { get; }
    }
}
