/*
 * Six read-only switches that enable services, controllers, the output queue via IPP, and secure
 * print queue monitoring.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

public interface IFlagProvider
{
    public bool EnableServicesController { get; }
    public bool EnableIppServices { get; }
    public bool EnableSmartClientServices { get; }
    public bool EnableIppController { get; }
    public bool EnableUniversalOutputQueueViaIpp { get; }
    public bool EnableMonitorSecurePrintQueues { get; }
}
