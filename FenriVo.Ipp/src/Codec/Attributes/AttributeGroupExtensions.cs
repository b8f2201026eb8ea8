/*
 * Reads typed values out of decoded IPP attribute groups. The group helpers pick groups from a
 * sequence by tag. Each attribute reader finds the first attribute with a given name in a group
 * and turns its first value into a typed result, substituting a default when the attribute or the
 * group is missing. Charset and NaturalLanguage enforce position: the charset must be the first
 * attribute and the natural language the second, or they throw IppSubmissionException. The name
 * readers rely on NaturalLanguage to attach a language to plain names. The using aliases pair IPP
 * attribute names with the value classes that GetValues<T> should yield.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenriVo.Ipp.Codec.Attributes.Values;
using Charset = FenriVo.Ipp.Codec.Attributes.Values.CharsetValue;
using ColorMode = FenriVo.Ipp.Codec.Attributes.Types.ColorMode;
using Copies = FenriVo.Ipp.Codec.Attributes.Values.IntegerValue;
using DocumentFormat = FenriVo.Ipp.Codec.Attributes.Values.MimeMediaTypeValue;
using DocumentName = FenriVo.Ipp.Codec.Attributes.Values.NameWithoutLanguageValue;
using DuplexMode = FenriVo.Ipp.Codec.Attributes.Types.DuplexMode;
using Finishing = FenriVo.Ipp.Codec.Attributes.Types.Finishing;
using IppAttributeFidelity = FenriVo.Ipp.Codec.Attributes.Values.BooleanValue;
using JobId = FenriVo.Ipp.Codec.Attributes.Values.IntegerValue;
using JobName = FenriVo.Ipp.Codec.Attributes.Values.NameWithoutLanguageValue;
using Limit = FenriVo.Ipp.Codec.Attributes.Values.IntegerValue;
using MediaCollection = FenriVo.Ipp.Codec.Attributes.Types.MediaCollection;
using MediaSource = FenriVo.Ipp.Codec.Attributes.Types.MediaSource;
using MediaType = FenriVo.Ipp.Codec.Attributes.Types.MediaType;
using MyJobs = FenriVo.Ipp.Codec.Attributes.Values.BooleanValue;
using NaturalLanguage = FenriVo.Ipp.Codec.Attributes.Values.NaturalLanguageValue;
using OrientationRequested = FenriVo.Ipp.Codec.Attributes.Types.OrientationRequested;
using PrintQuality = FenriVo.Ipp.Codec.Attributes.Types.PrintQuality;
using PrintScaling = FenriVo.Ipp.Codec.Attributes.Types.PrintScaling;
using PrinterUri = FenriVo.Ipp.Codec.Attributes.Values.UriValue;
using RequestingUserName = FenriVo.Ipp.Codec.Attributes.Values.NameWithoutLanguageValue;
using RequestedAttributes = FenriVo.Ipp.Codec.Attributes.Values.KeywordValue;
using StringWithLanguageValue = FenriVo.Ipp.Codec.Attributes.Types.StringWithLanguage;
using Compression = FenriVo.Ipp.Codec.Attributes.Values.KeywordValue;

#nullable enable
namespace FenriVo.Ipp.Codec.Attributes;

/// <summary>
/// Most readers accept a null group and then behave as if the attribute were absent, because
/// FindAttribute uses a null-conditional lookup. Charset and NaturalLanguage throw instead, and so
/// do JobName and DocumentName, because they call NaturalLanguage.
/// </summary>
public static class AttributeGroupExtensions
{
    #region IReadOnlyAttributeGroup

    public static IReadOnlyAttributeGroup? OperationAttributes(
        this IEnumerable<IReadOnlyAttributeGroup> attributeGroups)
    {

        // Returns the first group tagged operation-attributes, or null when there is none. Any
        // later group with the same tag is ignored.
        return attributeGroups.FindAttributeGroup (AttributeGroupTag.OperationAttributes);
    }

    public static IReadOnlyCollection<IReadOnlyAttributeGroup> JobAttributes(
        this IEnumerable<IReadOnlyAttributeGroup> attributeGroups)
    {

        // ToList materializes the filtered groups, so the result can be counted and enumerated
        // again. No job groups gives an empty list, not null.
        return attributeGroups.FindAttributeGroups (AttributeGroupTag.JobAttributes).ToList();
    }

    public static int? JobId(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.JobId);

        // Only the first value is read. A missing attribute gives null, so callers can tell no
        // job-id apart from a real id.
        return attribute?.GetValues<JobId>().First().Value;
    }

    public static IReadOnlyCollection<Finishing> Finishings(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.Finishings);

        // Each enum value becomes one Finishing, in order. An absent attribute gives an empty
        // array rather than null.
        return attribute?.GetValues<Values.EnumValue>()
            .Select (enumValue => new Finishing (enumValue.Value))
            .ToArray() ?? Array.Empty<Finishing>();
    }

    public static int Copies(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.Copies);

        // Defaults to 1 copy when the attribute or the group is missing.
        return attribute?.GetValues<Copies>().First().Value ?? 1;
    }

    public static OrientationRequested OrientationRequested(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.OrientationRequested);

        // Only the first enum value is used. Absence maps to OrientationRequested.None.
        return attribute?.GetValues<Values.EnumValue>()
            .Select (enumValue => new OrientationRequested (enumValue.Value)).First() ?? Types.OrientationRequested.None;
    }

    public static DuplexMode Sides(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.Sides);

        // Absence maps to one-sided printing. Keyword values after the first are ignored.
        return attribute?.GetValues<Values.KeywordValue>()
            .Select (keywordValue => new DuplexMode (keywordValue.Value)).First() ?? DuplexMode.OneSided;
    }

    public static PrinterUri PrinterUri(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.PrinterUri);

        return attribute?.GetValues<PrinterUri>().First();
    }

    public static Charset Charset(this IReadOnlyAttributeGroup? attributes)
    {
        // Any failure inside this block is rewrapped as IppSubmissionException, with the original
        // as the inner exception. That covers a null group, an empty group, a wrong first
        // attribute and an empty value list.
        try
        {
            var first = attributes!.First();

            // This InvalidOperationException only serves to route a misplaced or valueless charset
            // into the catch below.
            if (first.Name != AttributeName.Charset || first.Values.Count == 0)
            {
                throw new InvalidOperationException();
            }

            return first.GetValues<Charset>().First();
        }
        catch (Exception e)
        {
            throw new Logic.IppSubmissionException (@"Charset must be the first attribute.", e);
        }
    }

    public static NaturalLanguage NaturalLanguage(this IReadOnlyAttributeGroup? attributes)
    {
        try
        {
            // Position matters: natural-language must be exactly the second attribute, so a group
            // that carries it elsewhere is rejected.
            var second = attributes!.Skip (1).First();

            if (second.Name != AttributeName.NaturalLanguage || second.Values.Count == 0)
            {
                throw new InvalidOperationException();
            }

            return second.GetValues<NaturalLanguage>().First();
        }
        catch (Exception e)
        {
            throw new Logic.IppSubmissionException (@"NaturalLanguage must be the second attribute.", e);
        }
    }

    public static Values.NameWithLanguageValue? RequestingUserName(
        this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.RequestingUserName);

        // Only the first value decides the result. The null case covers both an absent attribute
        // and a null group.
        switch (attribute?.Values.First())
        {
            case null:
                return null;
            case RequestingUserName requestingUserNameValue:
                // A plain name is given the group's natural language, so this branch throws
                // IppSubmissionException when that attribute is not second. For example, name
                // "user1" with language "fr" becomes ("fr", "user1").
                return new Values.NameWithLanguageValue (
                    new StringWithLanguageValue (attributes.NaturalLanguage().Value, requestingUserNameValue.Value));
            case Values.NameWithLanguageValue requestingUserNameWithLanguageValue:
                return requestingUserNameWithLanguageValue;
            default:
                // Any other value type, such as a keyword, is refused.
                throw new NotSupportedException();
        }
    }

    public static Values.NameWithLanguageValue? JobName(this IReadOnlyAttributeGroup? attributes)
    {
        // NaturalLanguage() is evaluated before the lookup. A group without a valid second
        // natural-language attribute therefore throws even when job-name is absent.
        return attributes.JobName (attributes.NaturalLanguage());
    }

    /// <summary>
    /// This overload takes the language from the caller, so the position check is skipped when the
    /// caller already holds a language.
    /// </summary>
    public static Values.NameWithLanguageValue? JobName(this IReadOnlyAttributeGroup? attributes,
        NaturalLanguage naturalLanguage)
    {
        var attribute = attributes.FindAttribute (AttributeName.JobName);
        var value = attribute?.Values.First();

        return BuildNameWithLanguageValue (value, naturalLanguage);
    }

    public static Values.NameWithLanguageValue? DocumentName(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.DocumentName);
        var value = attribute?.Values.First();

        // As in JobName, the language argument is evaluated before the call. The natural-language
        // position rule therefore applies even when there is no document-name.
        return BuildNameWithLanguageValue (value, attributes.NaturalLanguage());
    }

    public static bool IppAttributeFidelity(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.IppAttributeFidelity);

        // A missing attribute means fidelity is off.
        return attribute?.GetValues<IppAttributeFidelity>().First().Value ?? false;
    }

    public static string Compression(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.Compression);

        // The keyword "none" is returned when no compression is given.
        return attribute?.GetValues<Compression>().First().Value ?? "none";
    }

    public static bool LastDocument(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.LastDocument);

        // A missing attribute means this is not the last document.
        return attribute?.GetValues<Values.BooleanValue>().First().Value ?? false;
    }

    public static string DocumentFormat(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.DocumentFormat);

        return attribute?.GetValues<DocumentFormat>().First().Value;
    }

    public static int Limit(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.Limit);

        // int.MaxValue is returned when no limit is sent, so comparing any count against it never
        // cuts a result short.
        return attribute?.GetValues<Limit>().First().Value ?? int.MaxValue;
    }

    public static string? WhichJobs(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.WhichJobs);

        // Returns null rather than a default keyword when which-jobs is absent, leaving the choice
        // of default to the caller.
        return attribute?.GetValues<Values.KeywordValue>().First().Value;
    }

    public static bool MyJobs(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.MyJobs);

        return attribute?.GetValues<MyJobs>().First().Value ?? false;
    }

    public static List<AttributeName>? RequestedAttributes(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.RequestedAttributes);

        // Each keyword becomes an AttributeName. Null means the attribute was absent, which is
        // different from an empty list.
        return attribute?.GetValues<RequestedAttributes>().Select (keyword => new AttributeName (keyword.Value))
            .ToList();
    }

    public static ColorMode PrintColorMode(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.PrintColorMode);

        // Absence maps to ColorMode.Auto.
        return attribute?.GetValues<Values.KeywordValue>()
            .Select (keywordValue => new ColorMode (keywordValue.Value)).First() ?? ColorMode.Auto;
    }

    public static PrintQuality PrintQuality(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.PrintQuality);

        // Absence maps to PrintQuality.Normal.
        return attribute?.GetValues<Values.EnumValue>()
            .Select (enumValue => new PrintQuality (enumValue.Value)).First() ?? Types.PrintQuality.Normal;
    }

    public static PrintScaling PrintScaling(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.PrintScaling);

        // Absence maps to PrintScaling.None.
        return attribute?.GetValues<Values.KeywordValue>()
            .Select (keywordValue => new PrintScaling (keywordValue.Value)).First() ?? Types.PrintScaling.None;
    }

    public static MediaCollection? MediaCollection(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.MediaCollection);

        // An absent media-col yields null, not a default collection.
        if (attribute == null)
        {
            return null;
        }

        // media-size is a nested collection and both dimensions are read from inside it, so a
        // missing media-size leaves both null.
        var mediaSize = attribute.FindCollectionValue<Values.CollectionValue>(AttributeName.MediaSize);
        var mediaSizeX = mediaSize?.Find<Values.IntegerValue>(AttributeName.XDimension);
        var mediaSizeY = mediaSize?.Find<Values.IntegerValue>(AttributeName.YDimension);

        // The keyword form is tried before the name form. The "auto" fallback keeps mediaType
        // non-null, so it never causes the null return below.
        var mediaType = attribute.FindCollectionValue<Values.KeywordValue>(AttributeName.MediaType)?.Value ??
                        attribute.FindCollectionValue<Values.NameWithoutLanguageValue>(AttributeName.MediaType)?.Value ??
                        "auto";
        // Unlike media-type, media-source has no fallback, so a media-col without a source in
        // either form yields null.
        var mediaSource = attribute.FindCollectionValue<Values.KeywordValue>(AttributeName.MediaSource)?.Value ??
            attribute.FindCollectionValue<Values.NameWithoutLanguageValue>(AttributeName.MediaSource)?.Value;

        // Both dimensions and a source are required. For example, a media-col with media-size
        // 21000 by 29700 but no media-source returns null.
        if (mediaSizeX == null || mediaSizeY == null || mediaType == null || mediaSource == null)
        {
            return null;
        }

        // Margins are optional, and each missing one becomes 0 in the constructor call below.
        var mediaLeftMargin = attribute.FindCollectionValue<Values.IntegerValue>(AttributeName.MediaLeftMargin);
        var mediaRightMargin = attribute.FindCollectionValue<Values.IntegerValue>(AttributeName.MediaRightMargin);
        var mediaTopMargin = attribute.FindCollectionValue<Values.IntegerValue>(AttributeName.MediaTopMargin);
        var mediaBottomMargin = attribute.FindCollectionValue<Values.IntegerValue>(AttributeName.MediaBottomMargin);

        // Feed direction and feed orientation sit inside media-source-properties. Without that
        // member both stay null.
        var mediaSourceProperties =
            attribute.FindCollectionValue<Values.CollectionValue>(AttributeName.MediaSourceProperties);
        var feedDirection = mediaSourceProperties
            ?.Find<Values.KeywordValue>(AttributeName.MediaSourceFeedDirection);
        var feedOrientation =
            mediaSourceProperties?.Find<Values.EnumValue>(AttributeName.MediaSourceFeedOrientation);

        // The feed orientation enum is wrapped as OrientationRequested only when present.
        // Otherwise the constructor receives null.
        return new MediaCollection (mediaSizeX.Value, mediaSizeY.Value, mediaLeftMargin?.Value ?? 0,
            mediaRightMargin?.Value ?? 0,
            mediaTopMargin?.Value ?? 0, mediaBottomMargin?.Value ?? 0, new MediaType (mediaType),
            new MediaSource (mediaSource),
            feedDirection?.Value, feedOrientation != null ? new OrientationRequested (feedOrientation.Value) : null);
    }

    public static string? Media(this IReadOnlyAttributeGroup? attributes)
    {
        var attribute = attributes.FindAttribute (AttributeName.Media);

        // Only the first keyword is returned, and null comes back when media is absent.
        return attribute?.GetValues<Values.KeywordValue>().First().Value;
    }

    private static IReadOnlyAttributeGroup? FindAttributeGroup(this IEnumerable<IReadOnlyAttributeGroup> attributeGroups,
        AttributeGroupTag tag)
    {
        // The first group with a matching tag wins.
        return attributeGroups.FirstOrDefault (attributeGroup => attributeGroup.Tag == tag);
    }

    private static IEnumerable<IReadOnlyAttributeGroup> FindAttributeGroups(
        this IEnumerable<IReadOnlyAttributeGroup> attributeGroups, AttributeGroupTag tag)
    {
        // The filter is lazy and runs again each time the result is enumerated.
        return attributeGroups.Where (attributeGroup => attributeGroup.Tag == tag);
    }

    private static IReadOnlyAttribute? FindAttribute(this IReadOnlyAttributeGroup? attributeGroup, AttributeName name)
    {
        // Returns the first attribute with the given name, so a repeated name exposes only its
        // first occurrence.
        return attributeGroup?.FirstOrDefault (attribute => attribute.Name == name);
    }

    private static Values.NameWithLanguageValue? BuildNameWithLanguageValue(AttributeValue? value,
        NaturalLanguage? naturalLanguage)
    {
        // Shared by JobName and DocumentName to turn a plain or language-tagged name into a
        // NameWithLanguageValue.
        switch (value)
        {
            case null:
                return null;
            case NameWithoutLanguageValue nameWithoutLanguage:
                return new Values.NameWithLanguageValue (
                    new StringWithLanguageValue (naturalLanguage?.Value ?? "en-us", nameWithoutLanguage.Value));
            case Values.NameWithLanguageValue nameWithLanguage:
                return nameWithLanguage;
            default:
                // Any value that is neither kind of name is refused.
                throw new NotSupportedException();
        }
    }

    #endregion
}
