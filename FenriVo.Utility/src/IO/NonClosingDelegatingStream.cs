/*
 * Stream wrapper whose Close does nothing, so the inner stream stays open.
 */
using FenriVo.Utility.System;
using System.IO;

namespace FenriVo.Utility.IO
{
	public class NonClosingDelegatingStream : DelegatingStream
	{
		public NonClosingDelegatingStream(Stream innerStream) : base(innerStream)
		{
			innerStream.ThrowIfNull(nameof(innerStream));
		}

		/// <summary>
		/// Empty on purpose, so closing the wrapper leaves the inner stream open.
		/// </summary>
		public override void Close()
		{
		}
	}
}
