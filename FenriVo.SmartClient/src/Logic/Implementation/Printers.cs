/*
 * Exposes a printer collection as an enumerable of IPrinter, built either from a native collection
 * handle or from a caller's list. The handle constructor asks the native library for a count and
 * wraps the native pointer returned for each index in a Printer. Disposal disposes each held
 * printer and deletes the native collection only when a handle exists.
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


namespace FenriVo.SmartClient.Logic.Implementation {

	/// <see cref="IPrinters" />
	internal sealed class Printers: Resource, IPrinters {

		public Printers( IntPtr handle ) {

			Contract.Requires<ArgumentNullException>( handle != IntPtr.Zero );

			this.handle = handle;

			// The sequence is copied into a list right away, so enumerating later never calls back
			// into the native library.
			printers = EnumerableExt.Interval(
				0u,
				Wrapper.Unwrap<UInt32>( () => Printers_GetCount( handle ) )
			).Select( index => new Printer(
				Wrapper.Unwrap<IntPtr>( () => Printers_GetPrinter( this.handle, index ) )
			) as IPrinter ).ToList( );

		}

		public Printers( IEnumerable<IPrinter> printers ) {

			Contract.Requires<ArgumentNullException>( printers != null );

			// A zero handle marks a list with no native owner, and DisposeNative checks it to skip
			// the delete call.
			this.handle = IntPtr.Zero;
			this.printers = printers.ToList( );

		}

		public IEnumerator<IPrinter> GetEnumerator( ) {
			return printers.GetEnumerator( );
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator( ) {
			return GetEnumerator( );
		}

		protected override void DisposeManaged( ) {
			// Each element is cast to IDisposable, so a printer passed to the list constructor
			// that does not implement it makes disposal throw InvalidCastException.
			foreach( var printer in printers ) ( (IDisposable)printer ).Dispose( );
		}

		protected override void DisposeNative( ) {
			if( handle != IntPtr.Zero ) Wrapper.Unwrap<IntPtr>( () => Printers_Delete( handle ) );
		}

		[DllImport( "SmartClientPrint", CharSet = CharSet.Unicode ) ]
		static extern IntPtr Printers_Delete( IntPtr printers );

		[DllImport( "SmartClientPrint", CharSet = CharSet.Unicode ) ]
		static extern UInt32 Printers_GetCount( IntPtr printers );

		[DllImport( "SmartClientPrint", CharSet = CharSet.Unicode ) ]
		static extern IntPtr Printers_GetPrinter( IntPtr printers, UInt32 index );

		readonly IntPtr handle;
		readonly List<IPrinter> printers;

	}
}
