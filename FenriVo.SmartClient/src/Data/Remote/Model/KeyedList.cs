/*
 * Adds key lookup and replace-by-key to List for items exposing a Key.
 */
using System.Collections.Generic;
using System.Linq;
using FenriVo.Utility.Contracts;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	public sealed class KeyedList<TKey, TValue>: List<TValue>
		where TValue: class, IKeyed<TKey>
	{
		public KeyedList() {}

		public KeyedList(IEnumerable<TValue> collection): base(collection) {}

		public TValue this[TKey key]
		{
			get
			{
				Contract.Requires<System.ArgumentNullException>(key != null);

				// Returns the first item whose key equals the argument, or null; string keys
				// compare case-sensitively.
				return this.FirstOrDefault(value => value.Key.Equals(key));
			}
		}

		public void Set(TValue value)
		{
			Contract.Requires<System.ArgumentNullException>(value != null);

			// Removing first keeps one entry per key as long as all writes go through Set; the new
			// item goes at the end.
			this.Unset(value);
			this.Add(value);
		}

		public void Unset(TValue value)
		{
			Contract.Requires<System.ArgumentNullException>(value != null);

			TValue candidate = this[value.Key];

			if(candidate != null)
			{
				this.Remove(candidate);
			}
		}
	}
}
