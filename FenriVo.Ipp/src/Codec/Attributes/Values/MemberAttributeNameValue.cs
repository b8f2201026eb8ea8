/*
 * Holds a memberAttrName value as its ASCII bytes, which go to the base class, and as the string
 * decoded from them. Implicit conversions let it be used in place of an AttributeName and back.
 */
using FenriVo.Ipp.Codec.Codec;
using System.Collections.ObjectModel;
using System.Text;

namespace FenriVo.Ipp.Codec.Attributes.Values
{
    /// <summary>
    /// memberAttrName value
    /// </summary>
    public sealed class MemberAttributeNameValue : AttributeValue
    {
        public string Value { get; }

        /// <summary>
        /// Encodes the name as ASCII bytes and chains to the byte constructor, so Value is decoded
        /// from those bytes.
        /// </summary>
        public MemberAttributeNameValue(AttributeName value)
            : this(Conversion.ToMemory(value.Value, Encoding.ASCII))
        {

        }

        public MemberAttributeNameValue(ReadOnlyCollection<byte> data) 
            : base(AttributeValueTag.MemberAttributeName, data)
        {
            // Decoding the same bytes passed to the base keeps Value in step with the stored data.
            Value = Conversion.ToString(data, Encoding.ASCII);
        }

        public static implicit operator MemberAttributeNameValue(AttributeName attributeName)
        {
            return new MemberAttributeNameValue(attributeName);
        }

        public static implicit operator AttributeName(MemberAttributeNameValue memberAttributeNameValue)
        {
            // Builds the AttributeName from the decoded string, not from the raw bytes.
            return new AttributeName(memberAttributeNameValue.Value);
        }

        public override string ToString()
        {
            return string.Format("[{0}] '{1}'", Tag, Value);
        }
    }
}
