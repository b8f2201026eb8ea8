/*
 * Represents the unknown value, which has only a data constructor and must carry no payload.
 */
using System;
using System.Collections.ObjectModel;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class UnknownValue
        : AttributeValue
    {
        public UnknownValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.Unknown, data)
        {
            // One or more bytes throw ArgumentException.
            if (data.Count > 0)
                throw new ArgumentException("must be empty");
        }

        public override string ToString()
        {
            return string.Format("[{0}]", Tag);
        }
    }
}
