/*
 * Serves the one static Printer shared by all instances: ReadAll wraps it in a new list on each
 * call, and ReadByUri returns it on an Equals match or null otherwise.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Logic.Printers.Internal
{
    internal sealed class PrinterService : IPrinterService
    {
        public List<IPrinter> ReadAll()
        {
            return new List<IPrinter>
                       {
                           PrinterService.Printer
                       };
        }

        public IPrinter ReadByUri(PrinterUri printerUri)
        {
            return PrinterService.Printer.PrinterUri.Equals(printerUri)
                       ? PrinterService.Printer
                       : null;
        }

        private static readonly Printer Printer = new Printer();
    }
}
