using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.Utility;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

/// <summary>
/// Decides per printer whether it is monitored for SecurePrint, for accounting only, or not at all,
/// following the server configuration.
/// </summary>
public interface IPrinterMonitoringManager
{
    /// <summary>
    /// Occurs after the value of <see cref="PrinterMonitoringKind"/> has changed.
    /// </summary>
    event Events.EventHandler<IPrinterMonitoringManager, PrinterMonitoringChangeEventArgs> MonitoringChanged;

    /// <summary>
    /// Synchronizes monitoring kind with server configuration.
    /// 
    /// If no error occurs, <see cref="MonitoringChanged"/> is raised and <see cref="PrinterMonitoringKind"/> 
    /// is set to a valid value.
    /// </summary>
    Task StartPrinterMonitoringAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Gets the monitoring kind of a printer.
    /// </summary>
    PrinterMonitoringKind GetMonitoringKind(IPrinter printer);
}
