/*
 * Owns the native print system handle, which is created in the constructor and freed in
 * DisposeNative, and wraps each handle the native library returns in a Printer, Printers or
 * PrintJob object. PrintFileAsync bypasses the library and streams a spool file as raw bytes over
 * TCP to the given printer host on port 9100.
 */
using System.Net.Sockets;
using System.Runtime.InteropServices;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.Native;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal
{
    internal sealed class PrintSystem : NativeResource, IPrintSystem
    {
        /// <summary>
        /// Library name that other print classes, such as PrintJobs and PrintJobManager, also use
        /// in their DllImport declarations.
        /// </summary>
        internal const string DllFileName = "SmartClientPrint";

        [DllImport(DllFileName, CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintSystem_New();
        [DllImport(DllFileName, CharSet = CharSet.Unicode)]
        private static extern void PrintSystem_Delete(IntPtr printSystem);
        [DllImport(DllFileName, CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintSystem_GetDefaultPrinter(IntPtr printSystem);
        [DllImport(DllFileName, CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintSystem_GetPrinters(IntPtr printSystem);
        [DllImport(DllFileName, CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintSystem_GetPrinter(IntPtr printSystem, string printerName);
        [DllImport(DllFileName, CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintSystem_GetPrintJob(IntPtr printSystem, uint printJobId);

        private const int RawPort = 9100;
        private readonly IntPtr handle;

        public PrintSystem()
        {
            this.handle = Wrapper.Unwrap(PrintSystem_New);
        }
        public async Task PrintFileAsync(string outputPrinter, FileInfo spoolFilePath, CancellationToken cancellationToken)
        {
            using var spoolFileStream = spoolFilePath.OpenRead();
            // The TcpClient constructor resolves outputPrinter as a host name or address and
            // connects before the copy starts; disposing the client closes the connection after
            // the copy.
            using var rawPrinter = new TcpClient(outputPrinter, RawPort);
            // The token stops the copy; the spool bytes are sent unchanged, with no printer
            // protocol around them.
            await spoolFileStream.CopyToAsync(rawPrinter.GetStream(), bufferSize: 81920, cancellationToken);
        }
        public IPrinter? GetDefaultPrinter()
        {
            var printerHandle = Wrapper.Unwrap(() => PrintSystem_GetDefaultPrinter(this.handle));
            // A zero handle means there is no default printer, so null is returned.
            return printerHandle == IntPtr.Zero ? null : new Printer(printerHandle);
        }
        public IPrinters GetPrinters()
        {
            return new Printers(Wrapper.Unwrap(() => PrintSystem_GetPrinters(this.handle)));
        }
        public IPrinter GetPrinter(string name)
        {
            return new Printer(Wrapper.Unwrap(() => PrintSystem_GetPrinter(this.handle, name)));
        }
        public IPrintJob GetPrintJob(PrintJobId id)
        {
            // The native call takes the id's Value as a uint.
            return new PrintJob(Wrapper.Unwrap(() => PrintSystem_GetPrintJob(this.handle, id.Value)));
        }
        protected override void DisposeNative()
        {
            Wrapper.Unwrap(() => PrintSystem_Delete(this.handle));
        }
    }
}
