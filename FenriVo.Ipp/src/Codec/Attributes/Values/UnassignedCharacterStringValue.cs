/*
 * Holds a value whose tag falls in an unassigned character-string range, so the caller supplies
 * the tag. The payload is decoded as ASCII text.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class UnassignedCharacterStringValue
        : AttributeValue
    {
        public UnassignedCharacterStringValue(AttributeValueTag tag, string value)
            : this(tag, Conversion.ToMemory(value, Encoding.ASCII))
        {
        }

        public UnassignedCharacterStringValue(AttributeValueTag tag, ReadOnlyCollection<byte> data)
            : base(tag, data)
        {
            // The base constructor has already run with the tag by the time this throws. For
            // example, tag 0x41 (TextWithoutLanguage) is rejected while 0x4B is accepted.
            if (!tag.IsUnassignedCharacterString)
                throw new ArgumentOutOfRangeException(nameof(tag), tag, "not an unassigned character-string");
            Value = Conversion.ToString(data, Encoding.ASCII);
        }

        public string Value { get; }

        public override string ToString()
        {
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
