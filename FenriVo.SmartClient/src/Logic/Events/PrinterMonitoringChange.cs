/*
 * The two directions of a monitoring change: started or stopped.
 */
namespace FenriVo.SmartClient.Logic.Events
{
    public enum PrinterMonitoringChange
    {
        MonitoringStarted,
        MonitoringStopped
    }
}
