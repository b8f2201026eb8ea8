/*
 * Gives attribute names their own type with value equality, and holds a catalog of predefined
 * names as shared static instances. Each name is checked to be non-empty when it is built. Its
 * Length gives the char count as a short. Callers either use a static field or build a new
 * AttributeName from any string. Both kinds compare equal when the strings match, so a name
 * obtained elsewhere can be checked against the fields without caring which instance it is. All
 * static fields are created together when the type is first touched, so one bad literal among them
 * affects the whole catalog.
 */
using System;

namespace FenriVo.Ipp.Codec.Attributes
{
    /// <summary>
    /// Wraps an attribute name string so names compare by value rather than by reference; equality
    /// comes from StrongEquatableType over the wrapped string. Every instance holds a non-empty
    /// name, which the constructor enforces.
    /// </summary>
    public sealed class AttributeName : StrongEquatableType<string>
    {
        /// <summary>
        /// The base constructor receives the value before the empty check runs, so whatever the
        /// base does with a null value happens first; a null that reaches the Length check throws
        /// NullReferenceException, not ArgumentException.
        /// </summary>
        public AttributeName(string value) : base(value)
        {
            // An empty name is rejected because a zero-length name could not be told apart from an
            // absent one when the attribute is written out.
            if (value.Length == 0)
            {
                // The message does not include the rejected text, only the parameter name value. A
                // name of only spaces is not empty, so it passes this check and is kept as given.
                throw new ArgumentException("must not be empty", nameof(value));
            }
        }

        /// <summary>
        /// Casts the character count to short so it fits a 16-bit length field. It counts UTF-16
        /// chars, not encoded bytes, so it equals the byte count only for single-byte text such as
        /// the ASCII names below. A name longer than 32767 chars wraps to a negative value with no
        /// error.
        /// </summary>
        public short Length => (short) Value.Length;

        /// <summary>
        /// Returns the bare name, so the name can be dropped straight into log lines and messages.
        /// </summary>
        public override string ToString()
        {
            // The wrapped string comes back unchanged, so passing a field's ToString result to the
            // constructor gives a name equal to that field. For example, new
            // AttributeName(AttributeName.JobId.ToString()) equals JobId even though it is a
            // different instance.
            return Value;
        }

        /// <summary>
        /// The fields below are created once when the class is first used and shared from then on.
        /// Callers should compare them by value, never by reference, because a new AttributeName
        /// built from the same string is equal to the field.
        /// </summary>
        public static readonly AttributeName Charset = new AttributeName("attributes-charset");
        /// <summary>
        /// Charset, the field just above, drops the "attributes-" prefix of its string in the same
        /// way NaturalLanguage does further down. Most other fields are their hyphenated string
        /// turned into PascalCase, so "document-format" becomes DocumentFormat and
        /// "job-originating-user-name" becomes JobOriginatingUserName.
        /// </summary>
        public static readonly AttributeName Compression = new AttributeName("compression");
        public static readonly AttributeName DocumentFormat = new AttributeName("document-format");
        public static readonly AttributeName DocumentName = new AttributeName("document-name");
        public static readonly AttributeName Finishings = new AttributeName("finishings");
        public static readonly AttributeName IppAttributeFidelity = new AttributeName("ipp-attribute-fidelity");
        /// <summary>
        /// "job-id" has 6 chars, so JobId.Length is 6. Every string in this catalog is plain
        /// lowercase ASCII with hyphens, so each Length also equals the name's byte count in a
        /// single-byte encoding.
        /// </summary>
        public static readonly AttributeName JobId = new AttributeName("job-id");
        public static readonly AttributeName JobName = new AttributeName("job-name");
        public static readonly AttributeName JobOriginatingUserName = new AttributeName("job-originating-user-name");
        public static readonly AttributeName JobOriginatingUserUri = new AttributeName("job-originating-user-uri");
        /// <summary>
        /// JobPrinterUpTime ("job-printer-up-time") and PrinterUpTime ("printer-up-time", further
        /// down) are separate names. Equality compares whole strings, so code that checks for one
        /// will not match the other.
        /// </summary>
        public static readonly AttributeName JobPrinterUpTime = new AttributeName("job-printer-up-time");
        public static readonly AttributeName JobPrinterUri = new AttributeName("job-printer-uri");
        /// <summary>
        /// JobState, JobStateMessage and JobStateReasons share a leading "job-state", but a shared
        /// prefix never makes two names equal. Only the exact full string matches.
        /// </summary>
        public static readonly AttributeName JobState = new AttributeName("job-state");
        public static readonly AttributeName JobStateMessage = new AttributeName("job-state-message");
        public static readonly AttributeName JobStateReasons = new AttributeName("job-state-reasons");
        public static readonly AttributeName JobUri = new AttributeName("job-uri");
        public static readonly AttributeName LastDocument = new AttributeName("last-document");
        public static readonly AttributeName Limit = new AttributeName("limit");
        public static readonly AttributeName MyJobs = new AttributeName("my-jobs");
        /// <summary>
        /// The C# field name leaves out the "attributes-" prefix that the wire string carries, so
        /// the field name and the string differ here.
        /// </summary>
        public static readonly AttributeName NaturalLanguage = new AttributeName("attributes-natural-language");
        /// <summary>
        /// The fields are not in alphabetical order: TimeAtProcessing sits before
        /// RequestedAttributes, and later groups start over. A new name can therefore go anywhere.
        /// Each initializer only calls the constructor and none reads another field, so the textual
        /// order of these static initializers has no effect on their values.
        /// </summary>
        public static readonly AttributeName PrinterUri = new AttributeName("printer-uri");
        /// <summary>
        /// The three time-at-* names and the three date-time-at-* names below are six distinct
        /// strings. Using TimeAtCreation where DateTimeAtCreation was meant refers to a different
        /// attribute, and no error is raised.
        /// </summary>
        public static readonly AttributeName TimeAtCompleted = new AttributeName("time-at-completed");
        public static readonly AttributeName TimeAtCreation = new AttributeName("time-at-creation");
        public static readonly AttributeName TimeAtProcessing = new AttributeName("time-at-processing");
        public static readonly AttributeName RequestedAttributes = new AttributeName("requested-attributes");
        public static readonly AttributeName RequestingUserName = new AttributeName("requesting-user-name");
        public static readonly AttributeName RequestingUserUri = new AttributeName("requesting-user-uri");
        public static readonly AttributeName WhichJobs = new AttributeName("which-jobs");
        public static readonly AttributeName DateTimeAtCreation = new AttributeName("date-time-at-creation");
        public static readonly AttributeName DateTimeAtProcessing = new AttributeName("date-time-at-processing");
        public static readonly AttributeName DateTimeAtCompleted = new AttributeName("date-time-at-completed");
        public static readonly AttributeName DocumentNumber = new AttributeName("document-number");
        /// <summary>
        /// The output-device-* names are distinct from the similarly named job and document names
        /// without that prefix. For example, OutputDeviceJobState is "output-device-job-state" and
        /// does not equal JobState.
        /// </summary>
        public static readonly AttributeName OutputDeviceJobState = new AttributeName("output-device-job-state");
        public static readonly AttributeName OutputDeviceJobStateReasons = new AttributeName("output-device-job-state-reasons");
        public static readonly AttributeName OutputDeviceDocumentState = new AttributeName("output-device-document-state");
        public static readonly AttributeName OutputDeviceDocumentStateReasons = new AttributeName("output-device-document-state-reasons");
        /// <summary>
        /// From here on many names come as a base name plus "-default" and "-supported" forms, such
        /// as DocumentFormat, DocumentFormatDefault and DocumentFormatSupported. Each is its own
        /// literal and none is derived from another, so adding a set means adding every field of it
        /// by hand.
        /// </summary>
        public static readonly AttributeName DocumentFormatSupported = new AttributeName("document-format-supported");
        public static readonly AttributeName DocumentFormatDefault = new AttributeName("document-format-default");
        public static readonly AttributeName ColorSupported = new AttributeName("color-supported");
        public static readonly AttributeName CompressionSupported = new AttributeName("compression-supported");
        public static readonly AttributeName PdlOverrideSupported = new AttributeName("pdl-override-supported");
        /// <summary>
        /// CharsetConfigured and CharsetSupported use a bare "charset-" prefix, unlike Charset,
        /// whose string begins with "attributes-". Removing a prefix from one of these strings to
        /// make them look uniform would change which name they equal.
        /// </summary>
        public static readonly AttributeName CharsetConfigured = new AttributeName("charset-configured");
        public static readonly AttributeName CharsetSupported = new AttributeName("charset-supported");
        public static readonly AttributeName GeneratedNaturalLanguageSupported = new AttributeName("generated-natural-language-supported");
        /// <summary>
        /// NaturalLanguageConfigured has no "attributes-" prefix, while the NaturalLanguage field's
        /// string does. The two share a field-name stem but not a string stem.
        /// </summary>
        public static readonly AttributeName NaturalLanguageConfigured = new AttributeName("natural-language-configured");
        public static readonly AttributeName IppVersionsSupported = new AttributeName("ipp-versions-supported");
        public static readonly AttributeName OperationsSupported = new AttributeName("operations-supported");
        public static readonly AttributeName PrinterName = new AttributeName("printer-name");
        public static readonly AttributeName PrinterIsAcceptingJobs = new AttributeName("printer-is-accepting-jobs");
        public static readonly AttributeName PrinterState = new AttributeName("printer-state");
        public static readonly AttributeName PrinterStateReasons = new AttributeName("printer-state-reasons");
        public static readonly AttributeName PrinterUpTime = new AttributeName("printer-up-time");
        public static readonly AttributeName PrinterUriSupported = new AttributeName("printer-uri-supported");
        public static readonly AttributeName QueuedJobCount = new AttributeName("queued-job-count");
        public static readonly AttributeName UriAuthenticationSupported = new AttributeName("uri-authentication-supported");
        public static readonly AttributeName UriSecuritySupported = new AttributeName("uri-security-supported");
        public static readonly AttributeName MultipleDocumentJobsSupported = new AttributeName("multiple-document-jobs-supported");
        /// <summary>
        /// The wire string spells "time-out" with a hyphen while the field name says Timeout; the
        /// string is what gets matched, so it must not be changed to follow the field name.
        /// </summary>
        public static readonly AttributeName MultipleOperationTimeout = new AttributeName("multiple-operation-time-out");
        /// <summary>
        /// "landscape-orientation-requested-preferred" is 41 chars, so its Length is 41. That is
        /// far below 32767, where the short cast would wrap, and no name in this catalog comes
        /// close to that bound.
        /// </summary>
        public static readonly AttributeName LandscapeOrientationRequestedPreferred = new AttributeName("landscape-orientation-requested-preferred");
        public static readonly AttributeName PrinterFirmwareName = new AttributeName("printer-firmware-name");
        public static readonly AttributeName PrinterFirmwareStringVersion = new AttributeName("printer-firmware-string-version");
        public static readonly AttributeName PrinterMakeAndModel = new AttributeName("printer-make-and-model");
        public static readonly AttributeName FinishingsSupported = new AttributeName("finishings-supported");
        public static readonly AttributeName FinishingsDefault = new AttributeName("finishings-default");
        public static readonly AttributeName MediaSupported = new AttributeName("media-supported");
        public static readonly AttributeName MediaReady = new AttributeName("media-ready");
        public static readonly AttributeName MediaDefault = new AttributeName("media-default");
        public static readonly AttributeName PagesPerMinute = new AttributeName("pages-per-minute");
        public static readonly AttributeName CopiesSupported = new AttributeName("copies-supported");
        /// <summary>
        /// Members of one set need not sit together. Copies is here, CopiesSupported is just above,
        /// and CopiesDefault appears further down, so finding a set's fields means searching by
        /// string, not by position.
        /// </summary>
        public static readonly AttributeName Copies = new AttributeName("copies");
        public static readonly AttributeName Media = new AttributeName("media");
        /// <summary>
        /// The MediaCollection fields map to the shortened "media-col" strings; any lookup has to
        /// use these exact strings, not the longer field names.
        /// </summary>
        public static readonly AttributeName MediaCollectionDatabase = new AttributeName("media-col-database");
        /// <summary>
        /// MediaCollection is "media-col", 9 chars, and equals only that exact string. Neither
        /// "media-col-default" nor "media-col-ready" will match it, since equality is whole-string.
        /// </summary>
        public static readonly AttributeName MediaCollection = new AttributeName("media-col");
        public static readonly AttributeName MediaCollectionDefault = new AttributeName("media-col-default");
        public static readonly AttributeName MediaCollectionReady = new AttributeName("media-col-ready");
        public static readonly AttributeName MediaSource = new AttributeName("media-source");
        public static readonly AttributeName MediaSourceProperties = new AttributeName("media-source-properties");
        public static readonly AttributeName MediaSourceSupported = new AttributeName("media-source-supported");
        public static readonly AttributeName MediaSourceDefault = new AttributeName("media-source-default");
        public static readonly AttributeName MopriaCertified = new AttributeName("mopria-certified");
        public static readonly AttributeName CopiesDefault = new AttributeName("copies-default");
        public static readonly AttributeName IppFeaturesSupported = new AttributeName("ipp-features-supported");
        /// <summary>
        /// MediaCollectionSupported sits apart from the other media-col fields above but follows
        /// the same shortened form, "media-col-supported", not "media-collection-supported".
        /// </summary>
        public static readonly AttributeName MediaCollectionSupported = new AttributeName("media-col-supported");
        /// <summary>
        /// The four margin "-supported" names and the four plain margin names below are eight
        /// separate values. Each side has its own pair, with no shared field covering all sides.
        /// </summary>
        public static readonly AttributeName MediaTopMarginSupported = new AttributeName("media-top-margin-supported");
        public static readonly AttributeName MediaLeftMarginSupported = new AttributeName("media-left-margin-supported");
        public static readonly AttributeName MediaRightMarginSupported = new AttributeName("media-right-margin-supported");
        public static readonly AttributeName MediaBottomMarginSupported = new AttributeName("media-bottom-margin-supported");
        public static readonly AttributeName MediaTopMargin = new AttributeName("media-top-margin");
        public static readonly AttributeName MediaLeftMargin = new AttributeName("media-left-margin");
        public static readonly AttributeName MediaRightMargin = new AttributeName("media-right-margin");
        public static readonly AttributeName MediaBottomMargin = new AttributeName("media-bottom-margin");
        public static readonly AttributeName JobCreationAttributesSupported = new AttributeName("job-creation-attributes-supported");
        public static readonly AttributeName MediaTypeSupported = new AttributeName("media-type-supported");
        public static readonly AttributeName MediaType = new AttributeName("media-type");
        public static readonly AttributeName MediaSizeSupported = new AttributeName("media-size-supported");
        public static readonly AttributeName MediaSize = new AttributeName("media-size");
        public static readonly AttributeName MultipleDocumentHandling = new AttributeName("multiple-document-handling");
        public static readonly AttributeName MultipleDocumentHandlingDefault = new AttributeName("multiple-document-handling-default");
        public static readonly AttributeName MultipleDocumentHandlingSupported = new AttributeName("multiple-document-handling-supported");
        public static readonly AttributeName OrientationRequestedDefault = new AttributeName("orientation-requested-default");
        public static readonly AttributeName OrientationRequestedSupported = new AttributeName("orientation-requested-supported");
        public static readonly AttributeName OrientationRequested = new AttributeName("orientation-requested");
        /// <summary>
        /// UrfSupported's string is "urf-supported", and the field name keeps the short stem
        /// exactly as the string has it.
        /// </summary>
        public static readonly AttributeName UrfSupported = new AttributeName("urf-supported");
        public static readonly AttributeName SidesSupported = new AttributeName("sides-supported");
        public static readonly AttributeName SidesDefault = new AttributeName("sides-default");
        public static readonly AttributeName Sides = new AttributeName("sides");
        public static readonly AttributeName PrinterUuid = new AttributeName("printer-uuid");
        public static readonly AttributeName PrinterSupplyInfoUri = new AttributeName("printer-supply-info-uri");
        public static readonly AttributeName PrinterOutputTray = new AttributeName("printer-output-tray");
        public static readonly AttributeName PrinterMoreInfo = new AttributeName("printer-more-info");
        public static readonly AttributeName PrinterLocation = new AttributeName("printer-location");
        public static readonly AttributeName PrinterKind = new AttributeName("printer-kind");
        public static readonly AttributeName PrinterInputTray = new AttributeName("printer-input-tray");
        public static readonly AttributeName PrinterInfo = new AttributeName("printer-info");
        public static readonly AttributeName PrinterGeoLocation = new AttributeName("printer-geo-location");
        public static readonly AttributeName PrinterFirmwareVersion = new AttributeName("printer-firmware-version");
        public static readonly AttributeName PrinterDnsSdName = new AttributeName("printer-dns-sd-name");
        public static readonly AttributeName PrinterDeviceId = new AttributeName("printer-device-id");
        /// <summary>
        /// PrintScaling, PrintQuality, PrintContentOptimize and PrintColorMode each have a base,
        /// "-default" and "-supported" field, though the three are not always listed in the same
        /// order.
        /// </summary>
        public static readonly AttributeName PrintScalingSupported = new AttributeName("print-scaling-supported");
        public static readonly AttributeName PrintScalingDefault = new AttributeName("print-scaling-default");
        public static readonly AttributeName PrintScaling = new AttributeName("print-scaling");
        public static readonly AttributeName PrintQualityDefault = new AttributeName("print-quality-default");
        public static readonly AttributeName PrintQualitySupported = new AttributeName("print-quality-supported");
        public static readonly AttributeName PrintQuality = new AttributeName("print-quality");
        public static readonly AttributeName PrintContentOptimize = new AttributeName("print-content-optimize");
        public static readonly AttributeName PrintContentOptimizeDefault = new AttributeName("print-content-optimize-default");
        public static readonly AttributeName PrintContentOptimizeSupported = new AttributeName("print-content-optimize-supported");
        /// <summary>
        /// PrintRenderingIntent has only "-default" and "-supported" fields, with no plain base
        /// field. Code that needs "print-rendering-intent" itself must build a new AttributeName.
        /// OutputBin and OutputMode below are the same.
        /// </summary>
        public static readonly AttributeName PrintRenderingIntentDefault = new AttributeName("print-rendering-intent-default");
        public static readonly AttributeName PrintRenderingIntentSupported = new AttributeName("print-rendering-intent-supported");
        public static readonly AttributeName PrintColorModeSupported = new AttributeName("print-color-mode-supported");
        public static readonly AttributeName PrintColorModeDefault = new AttributeName("print-color-mode-default");
        public static readonly AttributeName PrintColorMode = new AttributeName("print-color-mode");
        public static readonly AttributeName PdfVersionsSupported = new AttributeName("pdf-versions-supported");
        /// <summary>
        /// PdfKOctetsSupported keeps "k-octets" as two hyphenated parts in its string, the same as
        /// JobKOctets and JobKOctetsProcessed further down.
        /// </summary>
        public static readonly AttributeName PdfKOctetsSupported = new AttributeName("pdf-k-octets-supported");
        public static readonly AttributeName PageRangesSupported = new AttributeName("page-ranges-supported");
        public static readonly AttributeName PagesPerMinuteColor = new AttributeName("pages-per-minute-color");
        public static readonly AttributeName OutputBinSupported = new AttributeName("output-bin-supported");
        public static readonly AttributeName OutputBinDefault = new AttributeName("output-bin-default");
        public static readonly AttributeName OutputModeSupported = new AttributeName("output-mode-supported");
        public static readonly AttributeName OutputModeDefault = new AttributeName("output-mode-default");
        public static readonly AttributeName PrinterResolution = new AttributeName("printer-resolution");
        public static readonly AttributeName PrinterResolutionDefault = new AttributeName("printer-resolution-default");
        public static readonly AttributeName PrinterResolutionSupported = new AttributeName("printer-resolution-supported");
        /// <summary>
        /// "pwg-raster-document-resolution-supported" has 40 chars, giving Length 40.
        /// </summary>
        public static readonly AttributeName PwgRasterDocumentResolutionSupported = new AttributeName("pwg-raster-document-resolution-supported");
        public static readonly AttributeName PwgRasterDocumentTypeSupported = new AttributeName("pwg-raster-document-type-supported");
        /// <summary>
        /// XDimension and YDimension are the bare strings "x-dimension" and "y-dimension", with no
        /// media or printer prefix. They compare equal only to those short forms.
        /// </summary>
        public static readonly AttributeName XDimension = new AttributeName("x-dimension");
        public static readonly AttributeName YDimension = new AttributeName("y-dimension");
        public static readonly AttributeName MediaSourceFeedDirection = new AttributeName("media-source-feed-direction");
        public static readonly AttributeName MediaSourceFeedOrientation = new AttributeName("media-source-feed-orientation");
        /// <summary>
        /// OutputDeviceUuid ("output-device-uuid") and PrinterUuid ("printer-uuid") are different
        /// names even though both end in "uuid".
        /// </summary>
        public static readonly AttributeName OutputDeviceUuid = new AttributeName("output-device-uuid");
        /// <summary>
        /// FeedOrientationDefault and FeedOrientationSupported start with "feed-", while
        /// MediaSourceFeedOrientation above starts with "media-source-". They share a stem, but
        /// none of the three equals another.
        /// </summary>
        public static readonly AttributeName FeedOrientationDefault = new AttributeName("feed-orientation-default");
        public static readonly AttributeName FeedOrientationSupported = new AttributeName("feed-orientation-supported");
        public static readonly AttributeName DocumentPasswordSupported = new AttributeName("document-password-supported");
        public static readonly AttributeName OverridesSupported = new AttributeName("overrides-supported");
        /// <summary>
        /// JobImpressions, JobKOctets and JobMediaSheets each have a longer companion below
        /// ("-completed" or "-processed"). The short and long forms are separate names, and a check
        /// for one never matches the other.
        /// </summary>
        public static readonly AttributeName JobImpressions = new AttributeName("job-impressions");
        public static readonly AttributeName JobKOctets = new AttributeName("job-k-octets");
        public static readonly AttributeName JobMediaSheets = new AttributeName("job-media-sheets");
        public static readonly AttributeName JobDetailedStatusMessages = new AttributeName("job-detailed-status-messages");
        public static readonly AttributeName JobDocumentAccessErrors = new AttributeName("job-document-access-errors");
        public static readonly AttributeName JobImpressionsCompleted = new AttributeName("job-impressions-completed");
        public static readonly AttributeName JobKOctetsProcessed = new AttributeName("job-k-octets-processed");
        public static readonly AttributeName JobMediaSheetsCompleted = new AttributeName("job-media-sheets-completed");
        public static readonly AttributeName JobMessageFromOperator = new AttributeName("job-message-from-operator");
        public static readonly AttributeName JobMoreInfo = new AttributeName("job-more-info");
        public static readonly AttributeName NumberOfDocuments = new AttributeName("number-of-documents");
        public static readonly AttributeName NumberOfInterveningJobs = new AttributeName("number-of-intervening-jobs");
        /// <summary>
        /// A new field added after this one is built the same way. An empty literal here would
        /// throw inside the static initializer when AttributeName is first used. That surfaces as a
        /// TypeInitializationException and leaves the type unusable, not just that one field.
        /// </summary>
        public static readonly AttributeName OutputDeviceAssigned = new AttributeName("output-device-assigned");
    }
}
