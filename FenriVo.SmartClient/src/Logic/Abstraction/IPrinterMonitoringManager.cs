/*
 * Reports a printer's PrinterMonitoringKind and raises MonitoringChanged, its sender typed as this
 * interface rather than object.
 */
using FenriVo.SmartClient.Logic.Events;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    public interface IPrinterMonitoringManager
    {
        event EventHandler<IPrinterMonitoringManager, PrinterMonitoringChangeEventArgs> MonitoringChanged;

        PrinterMonitoringKind GetMonitoringKind(IPrinter printer);
    }
}
