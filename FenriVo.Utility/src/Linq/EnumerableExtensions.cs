/*
 * LINQ-style extensions for checking, filtering and combining sequences, including single-element
 * versions of Concat, Except and Union. Most check their source for null before doing anything.
 */
using System;
using FenriVo.Utility.IO;
using FenriVo.Utility.System;
using System.Collections.Generic;
using System.Linq;

namespace FenriVo.Utility.Linq
{
	public static class EnumerableExtensions
	{
		public static IEnumerable<TSource> Cache<TSource>(this IEnumerable<TSource> source)
		{
			source.ThrowIfNull(nameof(source));

			// The cached enumerable is built from the source, so the source's use depends on
			// EnumerableCache.
			return new EnumerableCache<TSource>(source);
		}

		public static bool ContainsNull<TSource>(this IEnumerable<TSource> source)
		{
			source.ThrowIfNull(nameof(source));

			// Stops at the first null it finds. For non-nullable value types this is always false.
			return source.Any(element => element == null);
		}

		public static IEnumerable<TSource> NonNull<TSource>(this IEnumerable<TSource> source)
		{
			source.ThrowIfNull(nameof(source));

			return source.Where(element => element != null);
		}

		/// <summary>
		/// The class constraint allows the null check on element; the result appends that one
		/// element.
		/// </summary>
		public static IEnumerable<TSource> Concat<TSource>(this IEnumerable<TSource> source, TSource element) where TSource : class
		{
			source.ThrowIfNull(nameof(source));
			element.ThrowIfNull(nameof(element));

			return source.Concat(new[] { element });
		}

		public static IEnumerable<TSource> Except<TSource>(this IEnumerable<TSource> source, TSource element) where TSource : class
		{
			source.ThrowIfNull(nameof(source));
			element.ThrowIfNull(nameof(element));

			// Except uses set semantics, so duplicates in source are removed too. For example,
			// {a,b,a,c} minus b gives {a,c}.
			return source.Except(new[] { element });
		}

		public static IEnumerable<TSource> Union<TSource>(this IEnumerable<TSource> source, TSource element) where TSource : class
		{
			source.ThrowIfNull(nameof(source));
			element.ThrowIfNull(nameof(element));

			// Union also returns distinct items, adding element only if it isn't already present.
			return source.Union(new[] { element });
		}

		public static bool IsEmpty<TSource>(this IEnumerable<TSource> source)
		{
			source.ThrowIfNull(nameof(source));

			// Reads at most one element, but a lazy source still starts running.
			return !source.Any();
		}

		public static void DisposeAll<TSource>(this IEnumerable<TSource> source) where TSource : IDisposable
		{
			source.ThrowIfNull(nameof(source));

			// An exception from one Dispose stops the loop, and the remaining elements are not
			// disposed.
			foreach (TSource element in source)
				element.Dispose();
		}

		public static TSource[] ToFlatArray<TSource>(this IEnumerable<IEnumerable<TSource>> source)
		{
			// Flattens in order, for example {{1,2},{},{3}} becomes [1,2,3]. A null source reaches
			// SelectMany, which throws ArgumentNullException.
			return source.SelectMany(element => element).ToArray();
		}
	}
}
