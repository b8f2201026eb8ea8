/*
 * Holds text paired with a natural language, encoded and decoded as UTF-8 through Conversion's
 * StringWithLanguage helpers. Both constructors end in the byte one, which sets Value.
 */
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class TextWithLanguageValue
        : AttributeValue
    {
        public TextWithLanguageValue(StringWithLanguage value)
            : this(Conversion.ToMemory(value, Encoding.UTF8))
        {
        }

        public TextWithLanguageValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.TextWithLanguage, data)
        {
            Value = Conversion.ToStringWithLanguage(data, Encoding.UTF8);
        }

        public StringWithLanguage Value { get; }

        public override string ToString()
        {
            // Relies on StringWithLanguage's own ToString, so no quotes are added, unlike the
            // plain text type.
            return string.Format("[{0}] {1}", Tag, Value);
        }
    }
}
