/*
 * Represents the no-value attribute value, which carries no bytes: the parameterless constructor
 * supplies an empty collection, and the data constructor rejects any payload.
 */
using System;
using System.Collections.ObjectModel;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class AttributeNoValueValue
        : AttributeValue
    {
        public AttributeNoValueValue()
            : this(new ReadOnlyCollection<byte>(new byte[] { }))
        {
        }

        public AttributeNoValueValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.NoValue, data)
        {
            // Even a single byte throws ArgumentException, so decoded data of the wrong length
            // fails here.
            if (data.Count > 0)
                throw new ArgumentException("must be empty");
        }

        public override string ToString()
        {
            return string.Format("[{0}]", Tag);
        }
    }
}
