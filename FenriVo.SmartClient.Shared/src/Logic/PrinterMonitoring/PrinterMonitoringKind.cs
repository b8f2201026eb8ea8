namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

/// <summary>
/// Indicates how a <see cref="IPrinter"/> is currently monitored. 
/// </summary>
public enum PrinterMonitoringKind
{
    /// <summary>
    /// A <see cref="IPrinter"/> is monitored for SecurePrint.
    /// </summary>
    SecurePrint,

    /// <summary>
    /// A <see cref="IPrinter"/> is monitored for Cost Control.
    /// </summary>
    AccountingOnly,

    /// <summary>
    /// A <see cref="IPrinter"/> is not monitored.
    /// </summary>
    NoMonitoring
}
