/*
 * Disposable handle to one print job, exposing its id, time, title and status, with Clone,
 * GetPrinter, Release and Remove operations.
 */
using System;

namespace FenriVo.SmartClient.Logic.Abstraction
{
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
}
