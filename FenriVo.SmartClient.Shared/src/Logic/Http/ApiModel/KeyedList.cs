/*
 * List that treats each item's Key as unique, provided items are added through Set. Set removes
 * any item that shares the new item's key and then appends the new one. The indexer finds an item
 * by a linear search.
 */
using System.Collections.Generic;
using System.Linq;
using static FenriVo.Utility.System.ObjectExtensions;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class KeyedList<TKey, TValue>: List<TValue> where TValue : class, IKeyed<TKey> where TKey : class
{
	public KeyedList(): base()
	{}

	public KeyedList(IEnumerable<TValue> collection): base(collection)
	{}


	public void Set(TValue value)
	{
		value.ThrowIfNull(nameof(value));

		// Removing before adding keeps one entry per key. The replacement lands at the end of the
		// list, so replacing an item changes the order.
		Unset(value);
		Add(value);
	}

	public void Unset(TValue value)
	{
		value.ThrowIfNull(nameof(value));

		// Unset matches on key alone, so the removal ignores every other field of the value passed
		// in.
		var oldValue = this[value.Key];
		if (oldValue is not null)
		{
			Remove(oldValue);
		}
	}

	public TValue? this[TKey key]
	{
		get
		{
			key.ThrowIfNull(nameof(key));

			// Returns the first item whose key matches, or null. If duplicates were added through
			// Add, only the first is found and only that one is removed.
			return this.FirstOrDefault(value => value.Key.Equals(key));
		}
	}
}
