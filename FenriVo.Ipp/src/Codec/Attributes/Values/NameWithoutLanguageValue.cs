/*
 * Holds a name without a language as UTF-8 text, unlike the ASCII-based keyword, charset and URI
 * types. The data constructor derives Value from the bytes.
 */
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class NameWithoutLanguageValue
        : AttributeValue
    {
        public NameWithoutLanguageValue(string value)
            : this(Conversion.ToMemory(value, Encoding.UTF8))
        {
        }

        public NameWithoutLanguageValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.NameWithoutLanguage, data)
        {
            Value = Conversion.ToString(data, Encoding.UTF8);
        }

        public string Value { get; }

        public override string ToString()
        {
            // Quotes make an empty or space-padded name visible in the output.
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
