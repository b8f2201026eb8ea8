/*
 * Marks the start of a collection in the flat value sequence; it has an empty payload, and
 * CollectionValue.Values emits one before each collection's members.
 */
using System;
using System.Collections.ObjectModel;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class BeginCollectionValue
        : AttributeValue
    {
        public BeginCollectionValue()
            : this(new ReadOnlyCollection<byte>(new byte[] { }))
        {
        }

        public BeginCollectionValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.BeginCollection, data)
        {
            // Non-empty data throws, so a begin-collection value with content bytes cannot be
            // built.
            if (data.Count > 0)
                throw new ArgumentException("must be empty");
        }

        public override string ToString()
        {
            return string.Format("[{0}]", Tag);
        }
    }
}
