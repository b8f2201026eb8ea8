/*
 * Wraps a native print-job handle from the SmartClientPrint library as an IPrintJob. Each property
 * and method passes the stored handle to a P/Invoke export through Wrapper, so values are read
 * from the native side on every access rather than cached. Clone and GetPrinter build new managed
 * wrappers around the handles those exports return. DisposeNative, called through the
 * NativeResource base, deletes the handle.
 */
namespace FenriVo.SmartClient.Logic.Implementation
{
    using System;
    using System.Runtime.InteropServices;
    using Abstraction;
    using Utility.Contracts;
    using Utility.System;
    using Native;

    internal sealed class PrintJob : NativeResource, IPrintJob
    {
        private readonly IntPtr handle;

        public PrintJob(IntPtr handle)
        {
            // A zero handle throws ArgumentNullException. Because Clone goes through this
            // constructor, a zero handle returned by PrintJob_Clone also fails here.
            Contract.Requires<ArgumentNullException>(handle != IntPtr.Zero);
            this.handle = handle;
        }

        public PrintJobId Id => new PrintJobId(Wrapper.Unwrap(() => PrintJob_GetId(handle)));

        /// <summary>
        /// The native creation time comes back as a long and is turned into a DateTime by
        /// FromNativeTime.
        /// </summary>
        public DateTime CreationTime => Wrapper.Unwrap(() => PrintJob_GetCreationTime(handle)).FromNativeTime();

        public bool IsActive
        {
            get
            {
                // Status makes a new native call each time, so two reads can disagree. Completed,
                // Cancelled, Stopped and Aborted count as finished. Every other value counts as
                // active, including values with no named member.
                switch (Status)
                {
                    case PrintJobStatus.Completed:
                    case PrintJobStatus.Cancelled:
                    case PrintJobStatus.Stopped:
                    case PrintJobStatus.Aborted:
                        return false;

                    default:
                        return true;
                }
            }
        }

        public string Title => Wrapper.UnwrapString(() => PrintJob_GetTitle(handle));

        /// <summary>
        /// The raw uint is cast to the enum without a range check, so unknown native codes pass
        /// through unchanged.
        /// </summary>
        public PrintJobStatus Status => (PrintJobStatus) Wrapper.Unwrap(() => PrintJob_GetStatus(handle));

        public IPrintJob Clone() => new PrintJob(Wrapper.Unwrap(() => PrintJob_Clone(handle)));

        public IPrinter GetPrinter() => new Printer(Wrapper.Unwrap(() => PrintJob_GetPrinter(handle)));

        /// <summary>
        /// Release, Remove and DisposeNative call three separate exports. Calling Release or Remove
        /// does not dispose this wrapper, and the handle is only deleted in DisposeNative.
        /// </summary>
        public void Release() => Wrapper.Unwrap(() => PrintJob_Release(handle));

        public void Remove() => Wrapper.Unwrap(() => PrintJob_Remove(handle));

        protected override void DisposeNative() => Wrapper.Unwrap(() => PrintJob_Delete(handle));

        /// <summary>
        /// Every import uses the Unicode charset. PrintJob_GetTitle returns a pointer that
        /// Wrapper.UnwrapString turns into the Title string.
        /// </summary>
        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintJob_Clone(IntPtr printJob);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void PrintJob_Delete(IntPtr printJob);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintJob_GetPrinter(IntPtr printJob);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern uint PrintJob_GetId(IntPtr printJob);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern long PrintJob_GetCreationTime(IntPtr printJob);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern IntPtr PrintJob_GetTitle(IntPtr printJob);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern uint PrintJob_GetStatus(IntPtr printJob);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void PrintJob_Release(IntPtr printJob);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void PrintJob_Remove(IntPtr printJob);
    }
}
