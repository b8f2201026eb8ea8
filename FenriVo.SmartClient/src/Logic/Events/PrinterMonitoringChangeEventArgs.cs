/*
 * Event data that pairs a printer with the kind of monitoring change it went through; both values
 * are set once in the constructor and read-only afterwards.
 */
using FenriVo.SmartClient.Logic.Abstraction;
using System;

namespace FenriVo.SmartClient.Logic.Events
{
    public sealed class PrinterMonitoringChangeEventArgs : EventArgs
    {
        public PrinterMonitoringChangeEventArgs(IPrinter printer, PrinterMonitoringChange monitoringChange)
        {
            Printer = printer;
            MonitoringChange = monitoringChange;
        }

        public IPrinter Printer { get; }

        public PrinterMonitoringChange MonitoringChange { get; }
    }
}
