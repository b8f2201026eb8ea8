/*
 * A disposable enumerable of print jobs that also yields their printer.
 */
using System;
using System.Collections.Generic;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

public interface IPrintJobs : IEnumerable<IPrintJob>, IDisposable
{
    IPrinter GetPrinter();
}
