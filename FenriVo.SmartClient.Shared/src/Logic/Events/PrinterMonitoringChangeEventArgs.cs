using System;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

namespace FenriVo.SmartClient.Shared.Logic.Events
{
    /// <summary>
    /// Printer monitoring change event args
    /// </summary>
    public sealed class PrinterMonitoringChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Neither argument is checked for null.
        /// </summary>
        public PrinterMonitoringChangeEventArgs(IPrinter printer, PrinterMonitoringChange monitoringChange)
        {
            Printer = printer;
            MonitoringChange = monitoringChange;
        }

        /// <summary>
        /// Gets the printer which raised the event
        /// </summary>
        public IPrinter Printer { get; }


        /// <summary>
        /// Gets the monitoring change which was requested
        /// </summary>
        public PrinterMonitoringChange MonitoringChange { get; }
    }
}
