/*
 * Wraps a native printer object from the SmartClientPrint library as an IPrinter, holding one
 * native handle per instance and forwarding every property and operation to an exported function
 * through Native.Wrapper. A printer is created either from a name or from an existing handle; both
 * paths end in the handle constructor, so the same non-zero check applies. Job queries return new
 * PrintJobs or PrintJob wrappers around the handles the library hands back. Equality and hashing
 * use only the printer name, and the handle is released through Printer_Delete when the
 * NativeResource base calls DisposeNative.
 */
namespace FenriVo.SmartClient.Logic.Implementation
{
    #region Using Directives

    using System;
    using System.Runtime.InteropServices;

    using FenriVo.SmartClient.Logic.Abstraction;
    using FenriVo.SmartClient.Native;
    using FenriVo.Utility.Contracts;
    using FenriVo.Utility.System;

    #endregion

    internal sealed class Printer : NativeResource, IPrinter
    {
        #region Native calls

        /// <summary>
        /// Every import uses CharSet.Unicode, so string arguments such as the printer name are
        /// passed as UTF-16.
        /// </summary>
        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_New(string name);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_Clone(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void Printer_Delete(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_GetName(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_GetDescription(IntPtr printer);

        /// <summary>
        /// The return value is marshalled as a single byte rather than the default four-byte Win32
        /// BOOL.
        /// </summary>
        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool Printer_IsMonitored(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void Printer_EnableMonitoring(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void Printer_DisableMonitoring(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void Printer_Pause(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void Printer_Resume(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_GetAllJobs(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_GetActiveJobs(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void Printer_RemoveJobs(IntPtr printer);

        [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_GetJob(IntPtr printer, UInt32 jobId);
        #endregion

        /// <summary>
        /// Routes the handle from Printer_New through the handle constructor, so a zero handle from
        /// the library is rejected there.
        /// </summary>
        public Printer(string name)
        : this(Native.Wrapper.Unwrap(() => Printer_New(name)))
        {
        }

        public Printer(IntPtr handle)
        {
            Contract.Requires<ArgumentNullException>(handle != IntPtr.Zero);
            this.handle = handle;
        }

        public string Name
        {
            // The native call returns a pointer, and UnwrapString turns it into the managed
            // string.
            get { return Native.Wrapper.UnwrapString(() => Printer_GetName(handle)); }
        }

        public string Description
        {
            get { return Native.Wrapper.UnwrapString(() => Printer_GetDescription(handle)); }
        }

        public string DescriptiveName
        {
            get
            {
                // Prefers the description and falls back to the name when the description is null,
                // empty or whitespace.
                if (string.IsNullOrWhiteSpace(Description))
                    return Name;
                return Description;
            }
        }

        public string FullName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Description))
                    return Name;
                // For name "HP1" and description "Office" this gives "HP1 (Office)". A blank
                // description gives just "HP1". Each read of Description makes a fresh native
                // call.
                return $@"{Name} ({Description})";
            }
        }

        public bool IsMonitored
        {
            get { return Native.Wrapper.Unwrap(() => Printer_IsMonitored(handle)); }
            set
            {
                // Reads the current state first and calls the library only when it differs from
                // the requested value, so setting true on a monitored printer does nothing.
                if (!IsMonitored && value)
                    Native.Wrapper.Unwrap(() => Printer_EnableMonitoring(handle));
                else if (IsMonitored && !value)
                    Native.Wrapper.Unwrap(() => Printer_DisableMonitoring(handle));
            }
        }

        public IPrinter Clone()
        {
            // The cloned handle goes into a separate Printer, which releases it independently of
            // this one.
            return new Printer(Native.Wrapper.Unwrap(() => Printer_Clone(handle)));
        }

        public void Pause()
        {
            Native.Wrapper.Unwrap(() => Printer_Pause(handle));
        }

        public void Resume()
        {
            Native.Wrapper.Unwrap(() => Printer_Resume(handle));
        }

        public IPrintJobs GetAllJobs()
        {
            return new PrintJobs(Native.Wrapper.Unwrap(() => Printer_GetAllJobs(handle)));
        }

        public IPrintJobs GetActiveJobs()
        {
            return new PrintJobs(Native.Wrapper.Unwrap(() => Printer_GetActiveJobs(handle)));
        }

        public void RemoveJobs()
        {
            Native.Wrapper.Unwrap(() => Printer_RemoveJobs(handle));
        }

        public IPrintJob GetJob(UInt32 id)
        {
            return new PrintJob(Native.Wrapper.Unwrap(() => Printer_GetJob(handle, id)));
        }

        public bool Equals(IPrinter other)
        {
            // Two wrappers over different handles are equal when their names match, so a clone
            // equals its source.
            return Name.Equals(other.Name);
        }

        public override bool Equals(object obj)
        {
            IPrinter other = obj as IPrinter;
            if (other == null)
                return false;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            // Hashes the same name that Equals compares, so equal printers get equal hash codes.
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            // The x016 format prints the handle as 16 lowercase hex digits, for example 0x1A2B
            // gives "HP1 (Office) (0000000000001a2b)".
            return $@"{FullName} ({handle:x016})";
        }

        protected override void DisposeNative()
        {
            // Releases the handle that this instance owns, whether it came from Printer_New or
            // Printer_Clone.
            Native.Wrapper.Unwrap(() => Printer_Delete(handle));
        }

        #region Member fields

        private readonly IntPtr handle;

        #endregion
    }
}
