/*
 * Names the three actions that can be requested on a single print job.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

public enum PrintJobOperation
{
    Cancel,
    Hold,
    Release,
}
