/*
 * Builds IEqualityComparer<T> instances from delegates, so equality and hashing can be given as
 * lambdas. Both factories check their arguments and wrap the delegates in a private comparer class
 * that simply calls them.
 */
using FenriVo.Utility.System;
using System;
using System.Collections.Generic;

namespace FenriVo.Utility.Collections
{
	public static class EqualityComparer
	{
		public static IEqualityComparer<T> Create<T>(Func<T, T, bool> comparer)
		{
			comparer.ThrowIfNull(nameof(comparer));

			// The default hasher calls GetHashCode on the object, so hashing a null item throws.
			// It also has to agree with the comparer: items the comparer treats as equal but that
			// hash differently won't be matched by hash-based sets or dictionaries.
			return Create(comparer, obj => obj.GetHashCode());
		}

		public static IEqualityComparer<T> Create<T>(Func<T, T, bool> comparer, Func<T, int> hasher)
		{
			comparer.ThrowIfNull(nameof(comparer));
			hasher.ThrowIfNull(nameof(hasher));

			return new CustomEqualityComparer<T>(comparer, hasher);
		}

		/// <summary>
		/// Deriving from EqualityComparer&lt;T&gt; lets this comparer be passed wherever that base
		/// class is expected.
		/// </summary>
		private sealed class CustomEqualityComparer<T> : EqualityComparer<T>
		{
			private readonly Func<T, T, bool> comparer;
			private readonly Func<T, int> hasher;

			public CustomEqualityComparer(Func<T, T, bool> comparer, Func<T, int> hasher)
			{
				this.comparer = comparer;
				this.hasher = hasher;
			}

			public override bool Equals(T x, T y)
			{
				return comparer(x, y);
			}

			public override int GetHashCode(T obj)
			{
				return hasher(obj);
			}
		}
	}
}
