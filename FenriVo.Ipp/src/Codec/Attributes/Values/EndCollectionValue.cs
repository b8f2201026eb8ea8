/*
 * Marks the end of a collection in the flat value stream; CollectionValue.Add takes it as the
 * signal to close the innermost open collection.
 */
using System;
using System.Collections.ObjectModel;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class EndCollectionValue
        : AttributeValue
    {
        public EndCollectionValue()
            : this(new ReadOnlyCollection<byte>(new byte[] { }))
        {
        }

        public EndCollectionValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.EndCollection, data)
        {
            // Any payload byte throws, keeping the marker empty.
            if (data.Count > 0)
                throw new ArgumentException("must be empty");
        }

        public override string ToString()
        {
            return string.Format("[{0}]", Tag);
        }
    }
}
