/*
 * Holds text without a language as UTF-8. The string constructor encodes through Conversion, and
 * the data constructor decodes Value from the bytes.
 */
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class TextWithoutLanguageValue
        : AttributeValue
    {
        public TextWithoutLanguageValue(string value)
            : this(Conversion.ToMemory(value, Encoding.UTF8))
        {
        }

        public TextWithoutLanguageValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.TextWithoutLanguage, data)
        {
            Value = Conversion.ToString(data, Encoding.UTF8);
        }

        public string Value { get; }

        public override string ToString()
        {
            // Quotes make empty or space-padded text visible.
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
