/*
 * Read-mostly details of a print job: its ids, printer, time, analysis flag, copies, pages, size,
 * color and spool file.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

public interface IPrintJobInfo
{
    GlobalPrintJobId GlobalId { get; }
    PrintJobId Id { get; }
    /// <summary>
    /// DeviceId is the only settable member.
    /// </summary>
    DeviceId DeviceId { get; set; }
    string Name { get; }
    DateTime Time { get; }
    string PrinterName { get; }
    bool HasAnalysisResult { get; }
    uint Copies { get; }
    uint Pages { get; }
    string PageSizeName { get; }
    bool IsColored { get; }
    /// <summary>
    /// Finishing is a ulong, the base type of the finishing-code enums.
    /// </summary>
    ulong Finishing { get; }
    bool HasSpoolFile { get; }
}
