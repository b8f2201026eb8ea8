/*
 * Represents IPP attribute-group delimiter tags as one-byte values limited to 0x00 through 0x0F.
 * Named instances cover the defined groups, and ToString prints each one's symbolic name.
 */
using System;
using System.Collections.Generic;

#nullable enable
namespace FenriVo.Ipp.Codec.Attributes;

public sealed class AttributeGroupTag : AttributeTag<AttributeGroupTag>
{
    #region Static members

    /// <summary>
    /// This is the largest value a group tag may take, and the constructor rejects anything above
    /// it. For example, 0x10 throws while 0x0F is accepted.
    /// </summary>
    public const byte HighestValue = 0x0F;


    public static readonly AttributeGroupTag BeginAttributeGroup = new AttributeGroupTag (0x00);
    public static readonly AttributeGroupTag OperationAttributes = new AttributeGroupTag (0x01);
    public static readonly AttributeGroupTag JobAttributes = new AttributeGroupTag (0x02);
    public static readonly AttributeGroupTag EndOfAttributes = new AttributeGroupTag (0x03);
    public static readonly AttributeGroupTag PrinterAttributes = new AttributeGroupTag (0x04);
    public static readonly AttributeGroupTag UnsupportedAttributes = new AttributeGroupTag (0x05);
    public static readonly AttributeGroupTag SubscriptionAttributes = new AttributeGroupTag (0x06);
    public static readonly AttributeGroupTag EventNotificationAttributes = new AttributeGroupTag (0x07);
    public static readonly AttributeGroupTag DocumentAttributes = new AttributeGroupTag (0x09);

    /// <summary>
    /// Maps each named tag to its symbolic name for ToString. The values 0x08 and 0x0A through 0x0F
    /// have no entry.
    /// </summary>
    private static readonly IReadOnlyDictionary<AttributeGroupTag, string> SymbolicValues =
        new Dictionary<AttributeGroupTag, string>
        {
            { BeginAttributeGroup, "begin-attribute-group-tag" },
            { OperationAttributes, "operation-attributes-tag" },
            { JobAttributes, "job-attributes-tag" },
            { EndOfAttributes, "end-of-attributes-tag" },
            { PrinterAttributes, "printer-attributes-tag" },
            { UnsupportedAttributes, "unsupported-attributes-tag" },
            { SubscriptionAttributes, "subscription-attributes-tag" },
            { EventNotificationAttributes, "event-notification-attributes-tag" },
            { DocumentAttributes, "document-attributes-tag" }
        };

    #endregion

    #region Ctors

    public AttributeGroupTag(byte value) : base (value)
    {
        // The range check runs after the base constructor has received the value. An out-of-range
        // byte still throws, so it never yields an instance.
        if (value > HighestValue)
        {
            throw new ArgumentOutOfRangeException (nameof (value), value, "must be 0x00 - 0x0F");
        }
    }

    #endregion

    public override string ToString()
    {
        // A tag without a symbolic entry falls back to the base class text.
        return SymbolicValues.TryGetValue (this, out var symbol)
            ? symbol
            : base.ToString();
    }
}
