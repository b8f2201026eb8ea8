/*
 * Holds text under a caller-chosen tag from the unassigned octetString range, reading the payload
 * as ASCII.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class UnassignedOctetStringValue
        : AttributeValue
    {
        public UnassignedOctetStringValue(AttributeValueTag tag, string value)
            : this(tag, Conversion.ToMemory(value, Encoding.ASCII))
        {
        }

        public UnassignedOctetStringValue(AttributeValueTag tag, ReadOnlyCollection<byte> data)
            : base(tag, data)
        {
            // Only 0x38 through 0x3F pass. The assigned tags from 0x30 to 0x37, such as DateTime
            // and Resolution, throw ArgumentOutOfRangeException after the base constructor has
            // run.
            if (!tag.IsUnassignedOctetString)
                throw new ArgumentOutOfRangeException(nameof(tag), tag, "not an unassigned octetString");
            Value = Conversion.ToString(data, Encoding.ASCII);
        }

        public string Value { get; }

        public override string ToString()
        {
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
