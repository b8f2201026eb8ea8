/*
 * Holds an integer under a caller-chosen tag from the unassigned integer ranges, decoding the
 * payload as a 32-bit integer.
 */
using System;
using System.Collections.ObjectModel;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class UnassignedIntegerValue
        : AttributeValue
    {
        public UnassignedIntegerValue(AttributeValueTag tag, int value)
            : this(tag, Conversion.ToMemory(value))
        {
        }

        public UnassignedIntegerValue(AttributeValueTag tag, ReadOnlyCollection<byte> data)
            : base(tag, data)
        {
            // Accepts 0x20 or 0x24 through 0x2F. The Integer tag 0x21 throws here, so such values
            // belong in IntegerValue.
            if (!tag.IsUnassignedInteger)
                throw new ArgumentOutOfRangeException(nameof(tag), tag, "not an unassigned integer");
            Value = Conversion.ToInt32(data);
        }

        public int Value { get; }

        public override string ToString()
        {
            // Prints eight hex digits, like EnumValue.
            return string.Format("[{0}] 0x{1:X8}", Tag, Value);
        }
    }
}
