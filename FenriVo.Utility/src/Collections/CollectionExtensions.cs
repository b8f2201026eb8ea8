/*
 * Extension methods that change an ICollection<T> in bulk from another sequence. Each method
 * checks both arguments, then calls Add or Remove once per item. Update builds on RemoveRange and
 * AddRange to make the collection's contents match a sequence.
 */
using FenriVo.Utility.System;
using System.Collections.Generic;
using System.Linq;

namespace FenriVo.Utility.Collections
{
	public static class CollectionExtensions
	{
		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> values)
		{
			collection.ThrowIfNull(nameof(collection));
			values.ThrowIfNull(nameof(values));

			foreach (T value in values)
				collection.Add(value);
		}

		public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> values)
		{
			collection.ThrowIfNull(nameof(collection));
			values.ThrowIfNull(nameof(values));

			foreach (T value in values)
				collection.Remove(value);
		}

		/// <summary>
		/// Makes the collection hold the same distinct items as values. For example, {1,2,3}
		/// updated with {2,4} loses 1 and 3 and then gains 4, giving {2,4}.
		/// </summary>
		public static void Update<T>(this ICollection<T> collection, IEnumerable<T> values)
		{
			collection.ThrowIfNull(nameof(collection));
			values.ThrowIfNull(nameof(values));

			// Reading values into an array here means a lazy sequence is enumerated only once,
			// even though both steps below use it.
			T[] valuesArray = values.ToArray();

			// ToArray finishes reading the difference before any Remove, so the collection isn't
			// changed while Except is still enumerating it.
			collection.RemoveRange(collection.Except(valuesArray).ToArray());
			// Except returns distinct items, so values {4,4} adds 4 only once.
			collection.AddRange(valuesArray.Except(collection).ToArray());
		}
	}
}
