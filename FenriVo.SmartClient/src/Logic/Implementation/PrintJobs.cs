/*
 * Wraps a native print-job collection handle: the constructor asks the native side for the job
 * count, wraps each returned job pointer in a PrintJob, and keeps these in a list that enumeration
 * serves. GetPrinter builds a new Printer wrapper on each call. Disposal disposes every cached job
 * wrapper and deletes the native collection through its handle.
 */
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Native;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Linq;
using FenriVo.Utility.System;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace FenriVo.SmartClient.Logic.Implementation
{
	/// <summary>
	/// IPrintJobs implemetation
	/// </summary>
	internal sealed class PrintJobs : Resource, IPrintJobs
	{
		#region imports
		// SmartClient.Print connector interface
		[DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
		private static extern IntPtr PrintJobs_Delete(IntPtr printJobs);
		[DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
		private static extern IntPtr PrintJobs_GetPrinter(IntPtr printJobs);
		[DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
		private static extern uint PrintJobs_GetCount(IntPtr printJobs);
		[DllImport("SmartClientPrint", CharSet = CharSet.Unicode)]
		private static extern IntPtr PrintJobs_GetPrintJob(IntPtr printJobs, uint index);
		#endregion imports

		#region fields
		private readonly IntPtr handle;
		private readonly List<IPrintJob> printJobs;
		#endregion fields

		#region constructors
		/// <summary>
		/// constructor
		/// </summary>
		public PrintJobs(IntPtr handle)
		{
			// A zero handle is rejected before any native call is made.
			Contract.Requires<ArgumentNullException>(handle != IntPtr.Zero);
			this.handle = handle;
			// Jobs are read only once here, so enumeration never reflects jobs added or removed
			// natively afterwards.
			printJobs = EnumerableExt.Interval(0u, Wrapper.Unwrap(() => PrintJobs_GetCount(handle))).Select(index => new PrintJob(Wrapper.Unwrap(() => PrintJobs_GetPrintJob(handle, index)))).ToList<IPrintJob>();
		}
		#endregion constructors

		#region Public members/methods
		/// <summary>
		/// get the Printer
		/// </summary>
		public IPrinter GetPrinter() => new Printer(Wrapper.Unwrap(() => PrintJobs_GetPrinter(handle)));
		#endregion Public members/methods

		#region IEnumerable
		/// <summary>
		/// Every enumeration returns the same cached PrintJob instances.
		/// </summary>
		public IEnumerator<IPrintJob> GetEnumerator() => printJobs.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
		#endregion IEnumerable

		#region IDisposable support
		/// <summary>
		/// Jobs already handed to callers are disposed here too, so they must not be used after
		/// this collection is disposed.
		/// </summary>
		protected override void DisposeManaged() => printJobs.ForEach(i => i.Dispose());
		protected override void DisposeNative() => Wrapper.Unwrap(() => PrintJobs_Delete(handle));
		#endregion IDisposable support
	}
}
