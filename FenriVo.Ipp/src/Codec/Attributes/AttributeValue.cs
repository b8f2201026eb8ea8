/*
 * Represents one attribute value as its tag plus its raw bytes, and picks the concrete subclass to
 * build for a given tag. Create first tries a fixed table of assigned tags, each mapped to the
 * constructor of a matching value class. Tags not in the table are tested against three unassigned
 * ranges, and anything left becomes a plain AttributeValue. ToString shows the bytes both as UTF-8
 * text and as a short hex dump.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using FenriVo.Ipp.Codec.Attributes.Values;

namespace FenriVo.Ipp.Codec.Attributes
{
    public class AttributeValue
    {
        /// <summary>
        /// Built once; each entry only forwards the bytes to a subclass constructor that takes no
        /// tag, so that subclass supplies its own tag, and adding a tag here also needs such a
        /// class.
        /// </summary>
        private static readonly IReadOnlyDictionary<AttributeValueTag, Func<ReadOnlyCollection<byte>, AttributeValue>> ValueProducers =
            new Dictionary<AttributeValueTag, Func<ReadOnlyCollection<byte>, AttributeValue>>
            {
                [AttributeValueTag.Unsupported] = data => new UnsupportedValue(data),
                [AttributeValueTag.Unknown] = data => new UnknownValue(data),
                [AttributeValueTag.NoValue] = data => new AttributeNoValueValue(data),
                [AttributeValueTag.Integer] = data => new IntegerValue(data),
                [AttributeValueTag.Boolean] = data => new BooleanValue(data),
                [AttributeValueTag.Enum] = data => new EnumValue(data),
                [AttributeValueTag.OctetStringWithUnspecifiedFormat] = data => new OctetStringWithUnspecifiedFormatValue(data),
                [AttributeValueTag.DateTime] = data => new DateTimeValue(data),
                [AttributeValueTag.Resolution] = data => new ResolutionValue(data),
                [AttributeValueTag.RangeOfInteger] = data => new RangeOfIntegerValue(data),
                [AttributeValueTag.BeginCollection] = data => new BeginCollectionValue(data),
                [AttributeValueTag.TextWithLanguage] = data => new TextWithLanguageValue(data),
                [AttributeValueTag.NameWithLanguage] = data => new NameWithLanguageValue(data),
                [AttributeValueTag.EndCollection] = data => new EndCollectionValue(data),
                [AttributeValueTag.TextWithoutLanguage] = data => new TextWithoutLanguageValue(data),
                [AttributeValueTag.NameWithoutLanguage] = data => new NameWithoutLanguageValue(data),
                [AttributeValueTag.Keyword] = data => new KeywordValue(data),
                [AttributeValueTag.Uri] = data => new UriValue(data),
                [AttributeValueTag.UriScheme] = data => new UriSchemeValue(data),
                [AttributeValueTag.Charset] = data => new CharsetValue(data),
                [AttributeValueTag.NaturalLanguage] = data => new NaturalLanguageValue(data),
                [AttributeValueTag.MimeMediaType] = data => new MimeMediaTypeValue(data),
                [AttributeValueTag.MemberAttributeName] = data => new MemberAttributeNameValue(data)
            };

        /// <summary>
        /// Protected, so instances come through Create or a subclass; tag and data are stored as
        /// given with no checks, so a null data would surface only later, in Length or ToString.
        /// </summary>
        protected AttributeValue(AttributeValueTag tag, ReadOnlyCollection<byte> data)
        {
            Tag = tag;
            Data = data;
        }

        public AttributeValueTag Tag { get; }

        public ReadOnlyCollection<byte> Data { get; }

        public short Length => (short) Data.Count;

        /// <summary>
        /// Order matters: a tag found in the table never reaches the range checks, and those run
        /// integer, then octet string, then character string, so the first range that claims a tag
        /// wins. An unmatched tag still yields a value, as the base class, rather than failing.
        /// </summary>
        public static AttributeValue Create(AttributeValueTag tag, ReadOnlyCollection<byte> data)
        {
            if (ValueProducers.TryGetValue(tag, out var creator))
            {
                return creator(data);
            }

            if (tag.IsUnassignedInteger)
            {
                return new UnassignedIntegerValue(tag, data);
            }

            if (tag.IsUnassignedOctetString)
            {
                return new UnassignedOctetStringValue(tag, data);
            }

            if (tag.IsUnassignedCharacterString)
            {
                return new UnassignedCharacterStringValue(tag, data);
            }

            return new AttributeValue(tag, data);
        }

        public override string ToString()
        {
            // Example: data bytes 0x61 0x62 0x63 give the prefix with length 3, then "abc" in
            // quotes, then (0x61/0x62/0x63). With ten bytes, only the first eight are listed in
            // hex and "/..." marks the rest. The quoted text decodes every byte, even binary ones.
            var prefix = $"[{Tag}: {Length}] ";
            return prefix + "\"" + Encoding.UTF8.GetString(Data.ToArray()) + "\" (" + string.Join(
                       "/", Data.ToArray().Take(8).Select(b => $"0x{b:X2}")) +
                   (Length > 8 ? "/..." : string.Empty) + ")";
        }
    }
}
