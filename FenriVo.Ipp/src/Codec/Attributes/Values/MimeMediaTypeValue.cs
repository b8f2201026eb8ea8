/*
 * Holds a MIME media type as ASCII text under the MimeMediaType tag. The string constructor
 * encodes through Conversion, and the data constructor decodes Value back from the bytes.
 */
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class MimeMediaTypeValue
        : AttributeValue
    {
        public MimeMediaTypeValue(string value)
            : this(Conversion.ToMemory(value, Encoding.ASCII))
        {
        }

        public MimeMediaTypeValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.MimeMediaType, data)
        {
            Value = Conversion.ToString(data, Encoding.ASCII);
        }

        public string Value { get; }

        public override string ToString()
        {
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
