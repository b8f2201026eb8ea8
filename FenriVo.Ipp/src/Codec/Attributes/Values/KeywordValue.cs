/*
 * Holds a keyword as ASCII text. Both constructors reach the byte-based one, which decodes Value
 * from the data, so a string input is encoded and then read back.
 */
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class KeywordValue
        : AttributeValue
    {
        public KeywordValue(string value)
            : this(Conversion.ToMemory(value, Encoding.ASCII))
        {
        }

        public KeywordValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.Keyword, data)
        {
            Value = Conversion.ToString(data, Encoding.ASCII);
        }

        public string Value { get; }

        public override string ToString()
        {
            // Single quotes around the text make empty or space-padded keywords visible.
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
