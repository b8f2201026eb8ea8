/*
 * Access to the print system: prints a spool file to a named printer and looks up printers and
 * jobs.
 */
using System.IO;
using System.Threading.Tasks;
using System.Threading;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;

public interface IPrintSystem
{
    Task PrintFileAsync(string outputPrinter, FileInfo spoolFilePath, CancellationToken cancellationToken);
    IPrinter GetDefaultPrinter();
    IPrinters GetPrinters();
    IPrinter GetPrinter(string name);
    IPrintJob GetPrintJob(PrintJobId id);
}
