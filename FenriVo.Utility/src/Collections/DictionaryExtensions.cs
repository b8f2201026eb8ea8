/*
 * Bulk extensions for IDictionary that add key/value pairs or remove keys, checking both arguments
 * first.
 */
using FenriVo.Utility.System;
using System.Collections.Generic;

namespace FenriVo.Utility.Collections
{
	public static class DictionaryExtensions
	{
		public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> pairs)
		{
			dictionary.ThrowIfNull(nameof(dictionary));
			pairs.ThrowIfNull(nameof(pairs));

			// Add throws on a key that is already present, and any pairs added before that one
			// stay in the dictionary.
			foreach (KeyValuePair<TKey, TValue> pair in pairs)
				dictionary.Add(pair.Key, pair.Value);
		}

		public static void RemoveRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<TKey> keys)
		{
			dictionary.ThrowIfNull(nameof(dictionary));
			keys.ThrowIfNull(nameof(keys));

			// A key that isn't present is skipped, because the false result of Remove is ignored.
			foreach (TKey key in keys)
				dictionary.Remove(key);
		}
	}
}
