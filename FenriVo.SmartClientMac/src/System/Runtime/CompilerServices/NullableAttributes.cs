/*
 * Declares internal nullability attributes: NullableAttribute keeps a byte array of flags and
 * NullableContextAttribute a single flag, neither repeatable nor inherited.
 */
#pragma warning disable

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Event | System.AttributeTargets.Field | System.AttributeTargets.GenericParameter | System.AttributeTargets.Parameter | System.AttributeTargets.Property | System.AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
	internal sealed partial class NullableAttribute : Attribute
	{
		/// <summary>
		/// Wraps the single flag in a one-element array so both constructors fill NullableFlags the
		/// same way.
		/// </summary>
		public NullableAttribute(byte flag)
		{
			NullableFlags = new byte[] { flag };
		}

		public NullableAttribute(byte[] flags)
		{
			// The given array reference is stored as passed, not copied.
			NullableFlags = flags;
		}
	}

	[AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Method | System.AttributeTargets.Interface | System.AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
	internal sealed partial class NullableContextAttribute : Attribute
	{
		public NullableContextAttribute(byte flag)
		{
			Flag = flag;
		}
	}
}
