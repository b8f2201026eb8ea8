/*
 * Represents the unsupported value, which has only a data constructor and must carry no payload.
 */
using System;
using System.Collections.ObjectModel;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class UnsupportedValue
        : AttributeValue
    {
        public UnsupportedValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.Unsupported, data)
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
