/*
 * Holds a token string and releases the semaphore it was given when disposed, so the slot stays
 * taken while the token lives.
 */
using System.Threading;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Logic.Implementation
{
	public class WebSubmissionToken : ManagedResource, IWebSubmissionToken
	{
		private readonly SemaphoreSlim mutex;

		public WebSubmissionToken(SemaphoreSlim mutex, string value)
		{
			this.mutex = mutex;
			this.Value = value;
		}

		public string Value { get; }

		/// <summary>
		/// A null value means no token was obtained.
		/// </summary>
		public bool HasValue => this.Value != null;

		protected override void DisposeManaged()
		{
			this.mutex.Release();
		}
	}
}
