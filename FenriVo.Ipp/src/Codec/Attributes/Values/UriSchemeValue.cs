/*
 * Holds a URI scheme as ASCII text. The string constructor encodes through Conversion, and the
 * data constructor decodes Value from the bytes.
 */
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class UriSchemeValue
        : AttributeValue
    {
        public UriSchemeValue(string value)
            : this(Conversion.ToMemory(value, Encoding.ASCII))
        {
        }

        public UriSchemeValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.UriScheme, data)
        {
            Value = Conversion.ToString(data, Encoding.ASCII);
        }

        public string Value { get; }

        public override string ToString()
        {
            // Quotes make an empty scheme visible in the output.
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
