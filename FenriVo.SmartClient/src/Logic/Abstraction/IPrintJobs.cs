/*
 * Disposable, enumerable set of print jobs, with access to their printer.
 */
using System;
using System.Collections.Generic;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    public interface IPrintJobs : IEnumerable<IPrintJob>, IDisposable
    {
        IPrinter GetPrinter();
    }
}
