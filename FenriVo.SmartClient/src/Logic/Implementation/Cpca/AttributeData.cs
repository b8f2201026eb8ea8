/*
 * Builds CPCA attribute values as raw bytes laid out as a two-byte code set, a one-byte length and
 * the UTF-8 bytes of a string, optionally cut to a byte budget without splitting a character.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Cpca
{
    using FenriVo.SmartClient.Data.Abstraction.Cpca;
    using FenriVo.Utility.Linq;
    using System;
    using System.Linq;
    using System.Text;

    internal sealed class AttributeData
    {
        public AttributeData(byte[] data)
        {
            Value = data;
        }

        public byte[] Value { get; }

        /// <summary>
        /// Without truncation the whole UTF-8 encoding is used; with it at most truncation bytes
        /// are kept. For example, "Zoë" with truncation 3 fits Z and o, but ë needs two bytes, so
        /// the result is the code set, 0x02, 'Z', 'o'.
        /// </summary>
        public static AttributeData CreateString8CodeSet(string input, int? truncation = null)
        {
            var attributeValueCodeSet = CpcaByteHelper.ConvertToTwoBytes((ushort)AttributeValueCodeSet.String8);

            if (truncation == null)
            {
                var attributeValue = Encoding.UTF8.GetBytes(input);
                var attributeValueLength = CpcaByteHelper.ConvertToOneByte((byte)attributeValue.Length);
                return new AttributeData(new[] { attributeValueCodeSet, attributeValueLength, attributeValue }.ToFlatArray());
            }

            var encoder = Encoding.UTF8.GetEncoder();
            var attributeValueTruncated = new byte[truncation.Value];
            var attributeValueCharsToEncode = input.ToCharArray();

            // Encoder.Convert stops before a character whose bytes would not fit, so bytesUsed
            // never ends inside a multi-byte sequence; the unused zero tail is dropped below.
            encoder.Convert(
                attributeValueCharsToEncode, 0, attributeValueCharsToEncode.Length,
                attributeValueTruncated, 0, attributeValueTruncated.Length,
                false, out _, out int bytesUsed, out _);

            var attributeValueTrimmed = attributeValueTruncated.Take(bytesUsed).ToArray();
            var attributeValueTrimmedLength = CpcaByteHelper.ConvertToOneByte((byte)attributeValueTrimmed.Length);
            return new AttributeData(new[] { attributeValueCodeSet, attributeValueTrimmedLength, attributeValueTrimmed }.ToFlatArray());
        }
    }
}
