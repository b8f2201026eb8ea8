/*
 * Holds a list of printers, either read once from a native printer-list handle or supplied
 * directly, and hands them out through enumeration. Disposal first disposes every held printer and
 * then deletes the native list when a handle exists. Printers taken from it must therefore be
 * cloned to outlive it.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrinterMonitoring.Internal;

using Infrastructure.Native;
using Infrastructure.System;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Utility.Contracts;
using Utility.Linq;
using Utility.System;

internal sealed class Printers : Resource, IPrinters
{
    #region Construction

    public Printers(IntPtr handle)
    {
        Contract.Requires<ArgumentNullException>(handle != IntPtr.Zero);

        this.handle = handle;

        // The list is built eagerly from the native count, so later enumeration makes no native
        // calls; each index gets its own Printer wrapper, which this collection owns.
        printers = EnumerableExt.Interval(0u, Wrapper.Unwrap(() => Printers_GetCount(handle)))
            .Select(index => new Printer(Wrapper.Unwrap(() => Printers_GetPrinter(this.handle, index))))
            .ToList<IPrinter>();
    }

    /// <summary>
    /// Used to create a virtual printer list, just for test reasons. 
    /// </summary>
    public Printers(IEnumerable<IPrinter> printers)
    {
        // Printers passed in here are disposed along with this collection, just like the native
        // ones.
        printers.ThrowIfNull(nameof(printers));

        // A zero handle marks a collection without a native list, and DisposeNative then leaves it
        // alone.
        handle = IntPtr.Zero;

        this.printers = printers.ToList();
    }


    #endregion Construction

    #region IPrinters Implementation

    public IEnumerator<IPrinter> GetEnumerator()
    {
        return printers.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion IPrinters Implementation

    #region Resource overrides

    protected override void DisposeManaged()
    {
        foreach (var printer in printers)
        {
            printer.Dispose();
        }
    }

    protected override void DisposeNative()
    {
        if (handle != IntPtr.Zero)
        {
            Wrapper.Unwrap(() => Printers_Delete(handle));
        }
    }

    #endregion Resource overrides

 #region Private Members

    private readonly IntPtr handle;

    private readonly List<IPrinter> printers;

    #endregion Private Members

    #region Native Methods

    [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
    private static extern IntPtr Printers_Delete(IntPtr printers);

    [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
    private static extern uint Printers_GetCount(IntPtr printers);

    [DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
    private static extern IntPtr Printers_GetPrinter(IntPtr printers, uint index);

    #endregion Native Methods
}
