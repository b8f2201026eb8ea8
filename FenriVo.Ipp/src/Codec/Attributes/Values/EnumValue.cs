/*
 * Holds an enum attribute value as a 32-bit integer that Conversion decodes from its bytes.
 */
using System.Collections.ObjectModel;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class EnumValue
        : AttributeValue
    {
        public EnumValue(int value)
            : this(Conversion.ToMemory(value))
        {
        }

        public EnumValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.Enum, data)
        {
            Value = Conversion.ToInt32(data);
        }

        public int Value { get; }

        /// <summary>
        /// Bridges typed enumerations such as DocumentState: the wrapped integer becomes the
        /// encoded value, so DocumentState.Completed gives an EnumValue of 9.
        /// </summary>
        public static EnumValue Create(StrongEquatableType<int> value)
        {
            return new EnumValue(value.Value);
        }

        public override string ToString()
        {
            // Prints eight hex digits; for example, 9 appears as 0x00000009.
            return string.Format("[{0}] 0x{1:X8}", Tag, Value);
        }
    }
}
