using System;
using System.Collections.Generic;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

/// <summary>
/// The printers of the print system, returned by GetPrinters.
/// </summary>
public interface IPrinters : IEnumerable<IPrinter>, IDisposable
{
}
