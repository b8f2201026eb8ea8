/*
 * Holds a natural-language tag as ASCII text. The data constructor decodes it from the payload,
 * and the string constructor also reaches that constructor after encoding.
 */
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class NaturalLanguageValue
        : AttributeValue
    {
        public NaturalLanguageValue(string value)
            : this(Conversion.ToMemory(value, Encoding.ASCII))
        {
        }

        public NaturalLanguageValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.NaturalLanguage, data)
        {
            Value = Conversion.ToString(data, Encoding.ASCII);
        }

        public string Value { get; }

        public override string ToString()
        {
            // Quotes make an empty tag visible in the output.
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
