namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using System.Collections.Generic;
    using JetBrains.Annotations;

    /// <summary>
    /// Central interface for accessing printer monitoring configuration values.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to access all printer monitoring configuration values.")]
    public interface IPrinterMonitoringConfiguration
    {
        /// <summary>Gets the names of the printers that have been detected so far as to monitor for secure print, i.e. they support various sorts of twin printing.</summary>
        IList<string> SecureInputPrinterNames { get; }

        /// <summary>Gets the names of the printers that have been detected so far as to monitor for accounting, i.e. they have specific QueueProcessor function IDs.</summary>
        IList<string> AccountingOnlyPrinterNames { get; }
    }
}
