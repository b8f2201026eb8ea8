/*
 * Holds a dateTime value, encoding a DateTimeOffset to bytes through Conversion and decoding it
 * back, so Value always comes from the stored bytes.
 */
using System;
using System.Collections.ObjectModel;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class DateTimeValue
        : AttributeValue
    {
        public DateTimeValue(DateTimeOffset value)
            : this(Conversion.ToMemory(value))
        {
        }

        public DateTimeValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.DateTime, data)
        {
            Value = Conversion.ToDateTimeOffset(data);
        }

        public DateTimeOffset Value { get; }

        public override string ToString()
        {
            // The O specifier prints the round-trip ISO 8601 form, including the offset.
            return string.Format("[{0}] {1:O}", Tag, Value);
        }
    }
}
