/*
 * Wraps a native printer object from the SmartClientPrint library behind IPrinter. Each instance
 * owns one native handle, either created from a name or handed in, and every property and method
 * forwards to a native call through Wrapper.Unwrap with that handle, so values such as Name are
 * fetched afresh on each access. Disposal frees the handle with Printer_Delete, and Clone asks the
 * library for a second handle that the copy frees on its own. Equality and the hash code use only
 * the printer name.
 */
using System;
using System.Runtime.InteropServices;
using FenriVo.SmartClient.Shared.Infrastructure.Native;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal
{
    internal sealed class Printer : NativeResource, IPrinter
    {
        [DllImport("SmartClientPrint", EntryPoint = "Printer_New", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_New(String name);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_Clone", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_Clone(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_Delete", CharSet = CharSet.Unicode)]
        private static extern void Printer_Delete(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_GetName", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_GetName(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_GetDescription", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_GetDescription(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_IsMonitored", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern Boolean Printer_IsMonitored(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_EnableMonitoring", CharSet = CharSet.Unicode)]
        private static extern void Printer_EnableMonitoring(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_DisableMonitoring", CharSet = CharSet.Unicode)]
        private static extern void Printer_DisableMonitoring(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_Pause", CharSet = CharSet.Unicode)]
        private static extern void Printer_Pause(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_Resume", CharSet = CharSet.Unicode)]
        private static extern void Printer_Resume(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_GetAllJobs", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_GetAllJobs(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_GetActiveJobs", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_GetActiveJobs(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_RemoveJobs", CharSet = CharSet.Unicode)]
        private static extern void Printer_RemoveJobs(IntPtr printer);

        [DllImport("SmartClientPrint", EntryPoint = "Printer_GetJob", CharSet = CharSet.Unicode)]
        private static extern IntPtr Printer_GetJob(IntPtr printer, UInt32 jobId);

        /// <summary>
        /// Native handle owned by this instance; it is used by every call until DisposeNative
        /// deletes it.
        /// </summary>
        private readonly IntPtr handle;

        /// <summary>
        /// Creates the native printer by name and passes the handle to the other constructor for
        /// its non-zero check.
        /// </summary>
        public Printer(String name): this(Wrapper.Unwrap(() => Printer_New(name)))
        {
        }

        /// <summary>
        /// Takes ownership of an existing handle, e.g. one from Printer_Clone; a zero handle fails
        /// the contract check.
        /// </summary>
        public Printer(IntPtr handle)
        {
            Contract.Requires<ArgumentNullException>(handle != IntPtr.Zero);

            this.handle = handle;
        }

        public String Name => Wrapper.UnwrapString(() => Printer_GetName(handle));

        public String Description => Wrapper.UnwrapString(() => Printer_GetDescription(handle));

        /// <summary>
        /// Falls back to Name when Description is null, empty or whitespace.
        /// </summary>
        public string DescriptiveName => string.IsNullOrWhiteSpace(Description) ? Name : Description;

        /// <summary>
        /// For Name P1 and Description Floor 2 this gives "P1 (Floor 2)", and with a blank
        /// description just "P1"; a non-blank Description is fetched natively twice.
        /// </summary>
        public string FullName => string.IsNullOrWhiteSpace(Description) ? Name : $"{Name} ({Description})";

        public Boolean IsMonitored
        {
            get
            {
                return Wrapper.Unwrap(() => Printer_IsMonitored(handle));
            }
            set
            {
                // Reads the current state first, so the native enable or disable call happens only
                // on a change; setting the value it already has does nothing.
                if (!IsMonitored && value)
                {
                    Wrapper.Unwrap(() => Printer_EnableMonitoring(handle));
                }
                else if (IsMonitored && !value)
                {
                    Wrapper.Unwrap(() => Printer_DisableMonitoring(handle));
                }
            }
        }

        public IPrinter Clone()
        {
            // The clone wraps the new handle from Printer_Clone and deletes that handle on its own
            // disposal.
            return new Printer(Wrapper.Unwrap(() => Printer_Clone(handle)));
        }

        public void Pause()
        {
            Wrapper.Unwrap(() => Printer_Pause(handle));
        }

        public void Resume()
        {
            Wrapper.Unwrap(() => Printer_Resume(handle));
        }

        public IPrintJobs GetAllJobs()
        {
            // Each call returns a new PrintJobs wrapper around the native result.
            return new PrintJobs(Wrapper.Unwrap(() => Printer_GetAllJobs(handle)));
        }

        public IPrintJobs GetActiveJobs()
        {
            return new PrintJobs(Wrapper.Unwrap(() => Printer_GetActiveJobs(handle)));
        }

        public void RemoveJobs()
        {
            Wrapper.Unwrap(() => Printer_RemoveJobs(handle));
        }

        public IPrintJob GetJob(UInt32 id)
        {
            return new PrintJob(Wrapper.Unwrap(() => Printer_GetJob(handle, id)));
        }

        public bool Equals(IPrinter other)
        {
            // Two instances are equal when their names match exactly with an ordinal,
            // case-sensitive compare, whatever their handles.
            return Name.Equals(other.Name);
        }

        public override bool Equals(object obj)
        {
            var printer = obj as IPrinter;
            if (printer == null)
            {
                return false;
            }
            return Equals(printer);
        }

        public override int GetHashCode()
        {
            // Hashes the same Name that Equals compares, so equal printers share a hash code.
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            // Appends the handle so that log output tells apart instances that compare equal.
            return $"{FullName} ({handle:x16})";
        }

        protected override void DisposeNative()
        {
            // Releases the handle taken in the constructor; the object must not be used
            // afterwards.
            Wrapper.Unwrap(() => Printer_Delete(handle));
        }
    }
}
