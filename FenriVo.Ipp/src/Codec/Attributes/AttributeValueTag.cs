/*
 * Wraps the one-byte value tag that precedes each attribute value. The constructor rejects bytes
 * below LowestValue. Range predicates sort a tag into the unassigned integer, octetString or
 * character-string bands, or the reserved range. Named static instances cover the assigned tags,
 * and ToString maps them to symbolic names through a private dictionary, falling back to base
 * formatting for any other byte. The value classes below pick their tag from these instances, or,
 * for the Unassigned types, check a caller-supplied tag against the matching predicate.
 */
using System;
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes
{
    public sealed class AttributeValueTag
        : AttributeTag<AttributeValueTag>
    {
        /// <summary>
        /// Only the lower bound needs a check, since a byte cannot exceed 0xFF. For example, 0x0F
        /// throws while 0x10 (the Unsupported tag) passes. The base constructor runs before this
        /// check, so the throw comes after base initialization.
        /// </summary>
        public AttributeValueTag(byte value)
            : base(value)
        {
            if (value < LowestValue)
                throw new ArgumentOutOfRangeException(nameof(value), value, "must be 0x10 - 0xFF");
        }

        /// <summary>
        /// True for 0x20 and for 0x24 through 0x2F. The assigned Integer (0x21), Boolean (0x22) and
        /// Enum (0x23) tags are excluded, while 0x25 qualifies. UnassignedIntegerValue requires
        /// this to hold.
        /// </summary>
        public bool IsUnassignedInteger
        {
            // RFC 8010 section 3.5.2
            get { return Value == 0x20 || (Value >= 0x24 && Value <= 0x2F); }
        }

        /// <summary>
        /// Covers 0x38 through 0x3F, the bytes just above EndCollection (0x37).
        /// UnassignedOctetStringValue demands this to hold.
        /// </summary>
        public bool IsUnassignedOctetString
        {
            // RFC 8010 section 3.5.2
            get { return Value >= 0x38 && Value <= 0x3F; }
        }

        /// <summary>
        /// Picks the gaps around the assigned string tags: 0x41, 0x42 and 0x44 through 0x4A are
        /// named below, so MemberAttributeName (0x4A) is excluded and 0x4B is the first unassigned
        /// byte in the upper band.
        /// </summary>
        public bool IsUnassignedCharacterString
        {
            // RFC 8010 section 3.5.2
            get { return Value == 0x40 || Value == 0x43 || (Value >= 0x4B && Value <= 0x5F); }
        }

        /// <summary>
        /// Every byte from 0x60 upward counts as reserved, which includes ExtensionTag (0x7F). The
        /// four predicates leave bytes such as 0x11 and 0x14 through 0x1F uncovered, so a tag can
        /// match none of them.
        /// </summary>
        public bool IsReserved
        {
            // RFC 8010 section 3.5.2
            get { return Value >= 0x60; }
        }

        /// <summary>
        /// Minimum the constructor accepts; Unsupported sits exactly at it.
        /// </summary>
        public const byte LowestValue = 0x10;

        // RFC 8010 section 3.5.2
        public static readonly AttributeValueTag Unsupported = new AttributeValueTag(0x10);
        public static readonly AttributeValueTag Unknown = new AttributeValueTag(0x12);
        public static readonly AttributeValueTag NoValue = new AttributeValueTag(0x13);
        public static readonly AttributeValueTag Integer = new AttributeValueTag(0x21);
        public static readonly AttributeValueTag Boolean = new AttributeValueTag(0x22);
        public static readonly AttributeValueTag Enum = new AttributeValueTag(0x23);
        public static readonly AttributeValueTag OctetStringWithUnspecifiedFormat = new AttributeValueTag(0x30);
        public static readonly AttributeValueTag DateTime = new AttributeValueTag(0x31);
        public static readonly AttributeValueTag Resolution = new AttributeValueTag(0x32);
        public static readonly AttributeValueTag RangeOfInteger = new AttributeValueTag(0x33);
        public static readonly AttributeValueTag BeginCollection = new AttributeValueTag(0x34);
        public static readonly AttributeValueTag TextWithLanguage = new AttributeValueTag(0x35);
        public static readonly AttributeValueTag NameWithLanguage = new AttributeValueTag(0x36);
        public static readonly AttributeValueTag EndCollection = new AttributeValueTag(0x37);
        public static readonly AttributeValueTag TextWithoutLanguage = new AttributeValueTag(0x41);
        public static readonly AttributeValueTag NameWithoutLanguage = new AttributeValueTag(0x42);
        public static readonly AttributeValueTag Keyword = new AttributeValueTag(0x44);
        public static readonly AttributeValueTag Uri = new AttributeValueTag(0x45);
        public static readonly AttributeValueTag UriScheme = new AttributeValueTag(0x46);
        public static readonly AttributeValueTag Charset = new AttributeValueTag(0x47);
        public static readonly AttributeValueTag NaturalLanguage = new AttributeValueTag(0x48);
        public static readonly AttributeValueTag MimeMediaType = new AttributeValueTag(0x49);
        public static readonly AttributeValueTag MemberAttributeName = new AttributeValueTag(0x4A);
        /// <summary>
        /// ExtensionTag has no entry in SymbolicValues, so its ToString falls back to
        /// base.ToString().
        /// </summary>
        public static readonly AttributeValueTag ExtensionTag = new AttributeValueTag(0x7F);

        public override string ToString()
        {
            string value;
            // The dictionary lookup uses the Equals and GetHashCode inherited from AttributeTag.
            // Whether a separately constructed tag with an assigned byte gets its symbolic name
            // therefore depends on that base equality.
            return SymbolicValues.TryGetValue(this, out value) ? value : base.ToString();
        }

        /// <summary>
        /// Static initializers run in textual order, so this dictionary must stay below the tag
        /// fields it uses as keys. If it were moved above them, those keys would still be null and
        /// adding them would throw while the type initializes.
        /// </summary>
        private static readonly IReadOnlyDictionary<AttributeValueTag, string> SymbolicValues = new Dictionary<AttributeValueTag, string>
        {
            // RFC 8010 section 3.5.2
            { Unsupported                      , "unsupported" },
            { Unknown                          , "unknown" },
            { NoValue                          , "no-value" },
            { Integer                          , "integer" },
            { Boolean                          , "boolean" },
            { Enum                             , "enum" },
            { OctetStringWithUnspecifiedFormat , "octetString with an unspecified format" },
            { DateTime                         , "dateTime" },
            { Resolution                       , "resolution" },
            { RangeOfInteger                   , "rangeOfInteger" },
            { BeginCollection                  , "begCollection" },
            { TextWithLanguage                 , "textWithLanguage" },
            { NameWithLanguage                 , "nameWithLanguage" },
            { EndCollection                    , "endCollection" },
            { TextWithoutLanguage              , "textWithoutLanguage" },
            { NameWithoutLanguage              , "nameWithoutLanguage" },
            { Keyword                          , "keyword" },
            { Uri                              , "uri" },
            { UriScheme                        , "uriScheme" },
            { Charset                          , "charset" },
            { NaturalLanguage                  , "naturalLanguage" },
            { MimeMediaType                    , "mimeMediaType" },
            { MemberAttributeName              , "memberAttrName" },
        };
    }
}
