/*
 * Holds a charset name as ASCII text. The string constructor encodes through Conversion and the
 * data constructor decodes, so Value is always read back from the stored bytes.
 */
using System.Collections.ObjectModel;
using System.Text;
using FenriVo.Ipp.Codec.Codec;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    public sealed class CharsetValue
        : AttributeValue
    {
        public CharsetValue(string value)
            : this(Conversion.ToMemory(value, Encoding.ASCII))
        {
        }

        public CharsetValue(ReadOnlyCollection<byte> data)
            : base(AttributeValueTag.Charset, data)
        {
            Value = Conversion.ToString(data, Encoding.ASCII);
        }

        public string Value { get; }

        public override string ToString()
        {
            return string.Format("[{0}] '{1}'", Tag, Value);
        }

        /// <summary>
        /// Static auto-property initializer: the "utf-8" instance is created once when the type
        /// initializes and the same instance is returned on every access.
        /// </summary>
        public static CharsetValue Utf8 { get; } = new CharsetValue("utf-8");
    }
}
