using System.Collections.Generic;

namespace FenriVo.Ipp.Logic.Printers
{
    /// <summary>
    /// Read-only printer lookups, keyed by printer uri.
    /// </summary>
    public interface IPrinterService
    {
        /// <summary>
        ///     Read all printers
        /// </summary>
        /// <returns><see cref="List{IPrinter}"/></returns>
        List<IPrinter> ReadAll();

        /// <summary>
        ///     Read a printer by printer uri
        /// </summary>
        /// <returns><see cref="IPrinter"/></returns>
        IPrinter ReadByUri(PrinterUri printerUri);
    }
}
