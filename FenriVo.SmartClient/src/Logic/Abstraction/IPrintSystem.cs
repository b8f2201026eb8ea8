/*
 * Printing entry point: async printing of a spool file to a named printer, plus lookups of
 * printers and print jobs by name or id.
 */
using System.IO;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    public interface IPrintSystem
    {
        Task PrintFileAsync(string outputPrinter, FileInfo spoolFilePath, System.Threading.CancellationToken cancellationToken);
        IPrinter GetDefaultPrinter();

        IPrinters GetPrinters();

        IPrinter GetPrinter(string name);

        IPrintJob GetPrintJob(PrintJobId id);
    }
}
