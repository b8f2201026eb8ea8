/*
 * Two values that say whether printer monitoring started or stopped.
 */
namespace FenriVo.SmartClient.Shared.Logic.Events;

public enum PrinterMonitoringChange
{
    MonitoringStarted,
    MonitoringStopped
}
