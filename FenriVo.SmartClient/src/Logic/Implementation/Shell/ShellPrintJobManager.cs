/*
 * An IPrintJobManager that supports no job operation: after construction, each of its six methods,
 * Dispose included, throws NotSupportedException. Adding, printing, deleting, looking up or
 * enumerating jobs through it fails immediately.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Shell
{
    using Abstraction;
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class ShellPrintJobManager : IPrintJobManager
    {
        public ShellPrintJobManager()
        {
        }

        /// <summary>
        /// Throws before reading printJob or spoolFilePath, so the spool file is neither checked
        /// nor touched.
        /// </summary>
        public PrintJobOperation Add(IPrintJob printJob, FileInfo spoolFilePath)
        {
            throw new NotSupportedException();
        }

        public void Delete(GlobalPrintJobId globalId)
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            throw new NotSupportedException();
        }

        public IReadOnlyCollection<IPrintJobInfo> EnumerateInfos()
        {
            throw new NotSupportedException();
        }

        public void Print(GlobalPrintJobId globalId, string outputIpAddress)
        {
            throw new NotSupportedException();
        }

        public IPrintJobInfo TryGetInfo(GlobalPrintJobId globalId)
        {
            throw new NotSupportedException();
        }
    }
}
