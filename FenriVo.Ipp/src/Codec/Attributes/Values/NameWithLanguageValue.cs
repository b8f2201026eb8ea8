/*
 * Holds a name paired with a natural language, encoded and decoded as UTF-8 through Conversion's
 * StringWithLanguage helpers. How language and text are laid out inside the payload is left to
 * Conversion.
 */
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class NameWithLanguageValue
        : AttributeValue
    {
        public NameWithLanguageValue(StringWithLanguage value)
            : this(Conversion.ToMemory(value, Encoding.UTF8))
        {
        }

        public NameWithLanguageValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.NameWithLanguage, data)
        {
            Value = Conversion.ToStringWithLanguage(data, Encoding.UTF8);
        }

        public StringWithLanguage Value { get; }

        public override string ToString()
        {
            // Relies on StringWithLanguage's own ToString, so no quotes are added here, unlike the
            // plain name type.
            return string.Format("[{0}] {1}", Tag, Value);
        }
    }
}
