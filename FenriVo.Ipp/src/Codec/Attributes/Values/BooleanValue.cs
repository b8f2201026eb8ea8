/*
 * Holds a boolean attribute value, converting between bool and bytes through Conversion; both
 * constructors end in the byte one, so Value is decoded from the stored data.
 */
using System.Collections.ObjectModel;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class BooleanValue
        : AttributeValue
    {
        public BooleanValue(bool value)
            : this(Conversion.ToMemory(value))
        {
        }

        public BooleanValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.Boolean, data)
        {
            Value = Conversion.ToBoolean(data);
        }

        public bool Value { get; }

        public override string ToString()
        {
            // Lowercases bool.ToString so the output reads "true" or "false".
            return string.Format("[{0}] {1}", Tag, Value.ToString().ToLowerInvariant());
        }
    }
}
