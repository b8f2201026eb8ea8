/*
 * Holds an octetString of unspecified format but exposes it as text. Both paths treat the payload
 * as ASCII: the string constructor encodes, and the data constructor decodes Value.
 */
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class OctetStringWithUnspecifiedFormatValue
        : AttributeValue
    {
        public OctetStringWithUnspecifiedFormatValue(string value)
            : this(Conversion.ToMemory(value, Encoding.ASCII))
        {
        }

        public OctetStringWithUnspecifiedFormatValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.OctetStringWithUnspecifiedFormat, data)
        {
            // Value is a string decoded as ASCII, not the raw bytes.
            Value = Conversion.ToString(data, Encoding.ASCII);
        }

        public string Value { get; }

        public override string ToString()
        {
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
