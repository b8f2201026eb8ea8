/*
 * A disposable print job with an id, status and printer. It can be cloned, released or removed.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

public interface IPrintJob : IDisposable
{
    PrintJobId Id { get; }
    DateTime CreationTime { get; }
    bool IsActive { get; }
    string Title { get; }
    PrintJobStatus Status { get; }

    IPrintJob Clone();
    IPrinter GetPrinter();
    void Release();
    void Remove();
}
