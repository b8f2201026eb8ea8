/*
 * Wraps a native print-job handle and reads each property through a fresh native call on that
 * handle, so values reflect the job when they are read rather than a stored snapshot. Clone and
 * GetPrinter each return a new wrapper around a new native handle, which the caller then owns and
 * must dispose. Disposal hands this wrapper's handle back through the native delete call.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal;

using System;
using System.Runtime.InteropServices;

using Infrastructure.Native;
using Utility.Contracts;
using Utility.System;

internal sealed class PrintJob : NativeResource, IPrintJob
{
    #region Construction

    public PrintJob(IntPtr handle)
    {
        // A zero handle is rejected here, so every later native call on this instance receives a
        // non-zero handle.
        Contract.Requires<ArgumentNullException>(handle != IntPtr.Zero);

        this.handle = handle;
    }

    #endregion Construction

    #region IPrintJob Implementation

    public PrintJobId Id => new(Wrapper.Unwrap(() => PrintJob_GetId(handle)));

    public DateTime CreationTime => DateTimeExt.FromNativeTime(Wrapper.Unwrap(() => PrintJob_GetCreationTime(handle)));

    public bool IsActive
    {
        get
        {
            // Status is read once, so all four comparisons see the same value and only one native
            // call is made.
            var status = Status;

            // Only these four terminal states count as inactive; any other status, including a raw
            // native value with no named enum member, is treated as active.
            return !(status == PrintJobStatus.Completed || status == PrintJobStatus.Cancelled || status == PrintJobStatus.Stopped || status == PrintJobStatus.Aborted);
        }
    }

    public string Title => Wrapper.UnwrapString(() => PrintJob_GetTitle(handle));

    public PrintJobStatus Status => (PrintJobStatus)Wrapper.Unwrap(() => PrintJob_GetStatus(handle));

    public IPrintJob Clone()
    {
        // The clone wraps its own native handle and must be disposed separately from this job.
        return new PrintJob(Wrapper.Unwrap(() => PrintJob_Clone(handle)));
    }

    public IPrinter GetPrinter()
    {
        return new Printer(Wrapper.Unwrap(() => PrintJob_GetPrinter(handle)));
    }

    public void Release()
    {
        Wrapper.Unwrap(() => PrintJob_Release(handle));
    }

    public void Remove()
    {
        Wrapper.Unwrap(() => PrintJob_Remove(handle));
    }

    #endregion IPrintJob Implementation

    #region Resource overrides

    protected override void DisposeNative()
    {
        // Disposal deletes the handle; Release and Remove are separate native calls that disposal
        // does not make.
        Wrapper.Unwrap(() => PrintJob_Delete(handle));
    }

    #endregion Resource overrides

    #region Private Members

    private readonly IntPtr handle;

    #endregion Private Members

    #region Native Methods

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

    #endregion Native Methods
}
