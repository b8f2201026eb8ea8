/*
 * Small contract helpers: one precondition check that throws the chosen exception type, plus no-op
 * Ensures and Result.
 */
using System;
using System.Diagnostics;

namespace FenriVo.Utility.Contracts
{
	public static class Contract
	{
		public static void Requires<TException>(bool condition) where TException : Exception, new()
		{
			if (condition == false)
				throw new TException();
		}

		/// <summary>
		/// Calls to Ensures, and the work of computing their argument, are dropped unless the
		/// _NEVER_ symbol is defined at the call site.
		/// </summary>
		[Conditional("_NEVER_")]
		public static void Ensures(bool condition)
		{
		}

		/// <summary>
		/// Always returns default(T).
		/// </summary>
		public static T Result<T>() => default(T);
	}
}
