/*
 * Wraps a native list of print jobs. The constructor asks the native library for the count and
 * creates a PrintJob wrapper for each index right away, so enumeration only walks that managed
 * list. Disposal disposes each job wrapper in DisposeManaged and frees the native list handle in
 * DisposeNative. GetPrinter asks the library for the list's printer and returns a new wrapper on
 * every call.
 */
using System.Runtime.InteropServices;
using FenriVo.SmartClient.Shared.Infrastructure.Native;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Linq;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal
{
    internal sealed class PrintJobs : Resource, IPrintJobs
    {
        private readonly IntPtr handle;
        private readonly List<IPrintJob> printJobs;

        [DllImport(PrintSystem.DllFileName, CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintJobs_Delete(IntPtr printJobs);
        [DllImport(PrintSystem.DllFileName, CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintJobs_GetPrinter(IntPtr printJobs);
        [DllImport(PrintSystem.DllFileName, CharSet = CharSet.Unicode)]
        private static extern uint PrintJobs_GetCount(IntPtr printJobs);
        [DllImport(PrintSystem.DllFileName, CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintJobs_GetPrintJob(IntPtr printJobs, uint index);
        public PrintJobs(IntPtr handle)
        {
            // A zero handle is rejected, so every native call below gets a non-zero handle.
            Contract.Requires<ArgumentNullException>(handle != IntPtr.Zero);
            this.handle = handle;
            // Each job handle is wrapped here, so the wrappers live as long as this object and are
            // disposed with it.
            this.printJobs = EnumerableExt.Interval(0U, Wrapper.Unwrap(() => PrintJobs_GetCount(handle))).Select(index => new PrintJob(Wrapper.Unwrap(() => PrintJobs_GetPrintJob(handle, index)))).ToList<IPrintJob>();
        }
        public IPrinter GetPrinter()
        {
            return new Printer(Wrapper.Unwrap(() => PrintJobs_GetPrinter(handle)));
        }
        #region Collection
        public IEnumerator<IPrintJob> GetEnumerator()
        {
            return printJobs.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
		}
        #endregion
        #region Dispose
        protected override void DisposeManaged()
        {
            foreach (var printJob in printJobs)
                printJob.Dispose();
		}
        protected override void DisposeNative()
        {
            Wrapper.Unwrap(() => PrintJobs_Delete(this.handle));
        }
        #endregion
    }
}
