/*
 * Disposable store of print jobs: Add takes a job together with its spool file, and the later
 * calls address entries by GlobalPrintJobId.
 */
using System;
using System.Collections.Generic;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    public interface IPrintJobManager : IDisposable
    {
        PrintJobOperation Add(IPrintJob printJob, System.IO.FileInfo spoolFilePath);

        IPrintJobInfo TryGetInfo(GlobalPrintJobId globalId);

        IReadOnlyCollection<IPrintJobInfo> EnumerateInfos();

        void Print(GlobalPrintJobId globalId, string outputIpAddress);

        void Delete(GlobalPrintJobId globalId);
    }
}
