/*
 * Builds a collection attribute step by step from a flat stream of values. A member-name value
 * opens an entry, the next value fills it, and an EndCollectionValue closes the collection. While
 * the last entry holds an unended nested CollectionValue, Add forwards everything into it, so
 * nested collections fill depth-first from one call sequence. Once ended, Entries exposes
 * name/value pairs and Values flattens the tree back into begin, name, value and end items.
 * Reading either property before the end throws, and so does adding after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    /// <summary>
    /// Public name/value pair returned by Entries; its name is converted from the stored
    /// MemberAttributeNameValue.
    /// </summary>
    public sealed class CollectionEntry
    {
        public CollectionEntry(AttributeName name, AttributeValue value)
        {
            Name = name;
            Value = value;
        }

        public AttributeName Name { get; }

        public AttributeValue Value { get; }
    }

    public sealed class CollectionValue
        : AttributeValue, IReadOnlyValueCollection
    {
        /// <summary>
        /// Uses the BeginCollection tag with an empty payload; the members live only in entries,
        /// not in the collection's own bytes.
        /// </summary>
        public CollectionValue()
            : base(AttributeValueTag.BeginCollection, new ReadOnlyCollection<byte>(new byte[] { }))
        {
        }

        public bool IsEnded { get; private set; }

        public IReadOnlyCollection<CollectionEntry> Entries
        {
            get
            {
                // Each read builds a new list, so edits to the returned list never reach the
                // internal entries.
                if (!IsEnded)
                    throw new InvalidOperationException("not yet ended");
                return entries
                    .Select(entry => new CollectionEntry((AttributeName)entry.Name, entry.Value))
                    .ToList();
            }
        }

        public IReadOnlyCollection<AttributeValue> Values
        {
            get
            {
                if (!IsEnded)
                    throw new InvalidOperationException("not yet ended");

                // Example: members a=1 and b holding a nested collection with c=2 flatten to
                // Begin, a, 1, b, Begin, c, 2, End, End. A nested collection's own Values supply
                // its begin and end markers, so its name is not followed by a separate value.
                return new AttributeValue[] { new BeginCollectionValue() }
                    .Concat(
                        entries
                            .SelectMany(entry =>
                            {
                                var value = entry.Value as CollectionValue;
                                if (value == null)
                                    return new AttributeValue[] { entry.Name, entry.Value };
                                return new AttributeValue[] { entry.Name }
                                    .Concat(value.Values);
                            }
                            )
                    )
                    .Concat(new AttributeValue[] { new EndCollectionValue() })
                    .ToList();
            }
        }

        public CollectionValue Add(AttributeValue value)
        {
            if (IsEnded)
                throw new InvalidOperationException("already ended");

            // Only the last entry matters for the state: it is either open (name without value) or
            // complete.
            var last = entries.LastOrDefault();

            // subcollection?
            var nestedCollection = last?.Value as CollectionValue;
            // Forwarding comes before every other check, so an EndCollectionValue here closes the
            // innermost open collection, not this one. After a nested collection is added, the
            // first End ends the nested collection and a second End ends this one.
            if (nestedCollection != null && !nestedCollection.IsEnded)
            {
                nestedCollection.Add(value);
                return this;
            }

            var endCollectionValue = value as EndCollectionValue;
            if (endCollectionValue != null)
            {
                // An end marker right after a member name that has no value is rejected; a
                // collection with no entries may end immediately.
                if (last != null && last.Value == null)
                    throw new InvalidOperationException("expecting value");
                IsEnded = true;
                return this;
            }

            var memberAttributeName = value as MemberAttributeNameValue;
            if (memberAttributeName != null)
            {
                // Two member names in a row throw, since the previous name still awaits its value.
                if (last != null && last.Value == null)
                    throw new InvalidOperationException("expecting value");
                entries.Add(new Entry {
                    Name = memberAttributeName,
                });
                return this;
            }

            // Any other value needs an open entry, so it throws on an empty collection or after a
            // completed entry. Nesting is recognised only for CollectionValue instances; a bare
            // BeginCollectionValue would be stored as an ordinary member value.
            if (last == null || last.Value != null)
                throw new InvalidOperationException("expecting member name");
            // Fills the open entry. If the value is an unended CollectionValue, it receives the
            // Adds that follow.
            entries[entries.Count - 1].Value = value;

            return this;
        }

        public override string ToString()
        {
            // Works before the end as well, appending "(not ended)". An entry still awaiting its
            // value shows an empty value, because string.Format renders null as an empty string.
            return
                "{ " +
                string.Join(", ",
                    entries
                        .Select(entry => string.Format("{0}: {1}", entry.Name.Value, entry.Value))
                ) +
                (IsEnded ? string.Empty : " (not ended)") +
                " }";
        }

        /// <summary>
        /// Mutable counterpart of CollectionEntry. Value stays null between a member name and its
        /// value, which is how Add tells an open entry from a complete one.
        /// </summary>
        private sealed class Entry
        {
            public MemberAttributeNameValue Name
            {
                get;
                set;
            }

            public AttributeValue Value
            {
                get;
                set;
            }
        }

        private readonly List<Entry> entries = new List<Entry>();
    }
}
