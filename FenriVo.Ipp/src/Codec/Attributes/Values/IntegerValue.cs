/*
 * Holds a 32-bit integer attribute value. The int constructor encodes through Conversion and the
 * data constructor decodes, so Value reflects the stored bytes; unlike EnumValue, ToString prints
 * it in decimal.
 */
using System.Collections.ObjectModel;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class IntegerValue
        : AttributeValue
    {
        public IntegerValue(int value)
            : this(Conversion.ToMemory(value))
        {
        }

        public IntegerValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.Integer, data)
        {
            Value = Conversion.ToInt32(data);
        }

        public int Value { get; }

        public override string ToString()
        {
            return string.Format("[{0}] {1}", Tag, Value);
        }
    }
}
