/*
 * Holds a rangeOfInteger value, converting a RangeOfInteger to bytes and back through Conversion.
 * The data constructor is the single place Value is set.
 */
using System.Collections.ObjectModel;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class RangeOfIntegerValue
        : AttributeValue
    {
        public RangeOfIntegerValue(RangeOfInteger value)
            : this(Conversion.ToMemory(value))
        {
        }

        public RangeOfIntegerValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.RangeOfInteger, data)
        {
            Value = Conversion.ToRangeOfInteger(data);
        }

        public RangeOfInteger Value { get; }

        public override string ToString()
        {
            // Display text comes from RangeOfInteger's own ToString.
            return string.Format("[{0}] {1}", Tag, Value);
        }
    }
}
