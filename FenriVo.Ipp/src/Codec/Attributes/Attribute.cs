/*
 * Builds IPP attributes: each one is a name plus an ordered list of values, and static factories
 * wrap plain .NET inputs in the value type that the named attribute uses. Every factory goes
 * through the params constructor, which passes each value to Add, so collections are grouped the
 * same way whether values come from a factory, the constructor or a collection initializer. Add
 * turns a begin-collection marker into a new CollectionValue and routes later values into it while
 * it reports not ended, so the stored list holds top-level values with each collection as one
 * item. Values flattens those collections back into a single list for reading and enumeration. The
 * time factories store a TimeSpan as whole seconds cast to int, and the nullable ones store a
 * no-value marker when given null.
 */
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenriVo.Ipp.Codec.Attributes
{
    /// <summary>
    /// A named IPP attribute with an ordered, growable value list. Because it implements
    /// IEnumerable and has a public Add method, C# collection-initializer syntax such as new
    /// Attribute(name) { v1, v2 } compiles and sends each item through Add. Enumeration yields the
    /// flattened Values, not the stored list.
    /// </summary>
    public sealed class Attribute : IReadOnlyAttribute, IEnumerable
    {
        /// <summary>
        /// Holds the top-level values in the order they were added. A collection is stored here as
        /// one CollectionValue, and anything added while it is open goes inside it instead of into
        /// this list. The list is private, so Add is the only way values enter it, and readers get
        /// copies through Collections and Values.
        /// </summary>
        private readonly List<AttributeValue> values = new List<AttributeValue>();
        /// <summary>
        /// Creates an attribute with no values. Values can be added afterwards with Add or a
        /// collection initializer.
        /// </summary>
        public Attribute(AttributeName name)
        {
            // The name is fixed here and cannot be changed later, because the property has only a
            // getter.
            Name = name;
        }

        /// <summary>
        /// Chains to the name-only constructor and then adds the given values in argument order. An
        /// empty array gives an attribute with no values. Passing a null array explicitly makes the
        /// foreach throw NullReferenceException.
        /// </summary>
        public Attribute(AttributeName name, params AttributeValue[] values) : this(name)
        {
            // Keeps argument order. Order matters because a begin-collection marker only affects
            // the values that come after it.
            foreach (var value in values)
            {
                // Values go through Add and are not appended to the list directly, so a
                // BeginCollectionValue in the arguments opens a collection and the values after it
                // land inside that collection.
                Add(value);
            }
        }

        /// <summary>
        /// The attribute's name, set once in the constructor. Factories pick it from AttributeName,
        /// and ToString prints it before the values.
        /// </summary>
        public AttributeName Name { get; }

        /// <summary>
        /// Returns only the top-level CollectionValue items, in stored order, as a new list on each
        /// read. A collection nested inside another one was added through the outer collection's
        /// Add, so it is not in the outer list and does not appear here. A list already returned
        /// does not change when Add is called later.
        /// </summary>
        public IReadOnlyCollection<CollectionValue> Collections => values.OfType<CollectionValue>().ToList();

        /// <summary>
        /// Flattens one level: each stored CollectionValue is replaced by the items its own Values
        /// yields, and any other value appears as itself. For example, a stored list [Integer 5,
        /// Collection{Keyword a, Keyword b}] reads as [5, a, b]. The result is a new list on each
        /// read, so it is a snapshot and not a live view.
        /// </summary>
        public IReadOnlyCollection<AttributeValue> Values => values.SelectMany(value => (value as CollectionValue)?.Values ?? new[] { value }).ToList();
        #region description attributes
        //#region charset-configured
        public static Attribute CharsetConfigured(CharsetValue charset) => new Attribute(AttributeName.CharsetConfigured, charset);

        /// <summary>
        /// Convenience overload that wraps the string in a CharsetValue and defers to the
        /// CharsetValue overload, so both produce the same single-value attribute.
        /// </summary>
        public static Attribute CharsetConfigured(string charset) => CharsetConfigured(new CharsetValue(charset));
        //#endregion

        //#region charset-supported
        public static Attribute CharsetSupported(params CharsetValue[] charsets) => new Attribute(AttributeName.CharsetSupported, charsets);

        /// <summary>
        /// Maps each string to a CharsetValue in input order, then calls the CharsetValue params
        /// overload. Duplicates are kept. An empty array gives an attribute with no values. A null
        /// array makes Select throw ArgumentNullException.
        /// </summary>
        public static Attribute CharsetSupported(params string[] charsets) => CharsetSupported(charsets.Select(charset => new CharsetValue(charset)).ToArray());
        //#endregion

        //#region color-supported
        public static Attribute ColorSupported(bool colorSupported) => new Attribute(AttributeName.ColorSupported, new BooleanValue(colorSupported));
        //#endregion

        //#region compression-supported
        public static Attribute CompressionSupported(params string[] compressions) => new Attribute(AttributeName.CompressionSupported,
            compressions.Select(compression => new KeywordValue(compression)).ToArray());
        //#endregion

        //#region document-format-supported
        public static Attribute DocumentFormatSupported(params string[] mimeFormats) => new Attribute(AttributeName.DocumentFormatSupported,
            mimeFormats.Select(mimeFormat => new MimeMediaTypeValue(mimeFormat)).ToArray());
        //#endregion

        //#region document-format-default
        public static Attribute DocumentFormatDefault(string mimeFormat) => new Attribute(AttributeName.DocumentFormatDefault,
            new MimeMediaTypeValue(mimeFormat));
        //#endregion

        //#region document-format
        public static Attribute DocumentFormat(string mimeFormat) => new Attribute(AttributeName.DocumentFormat,
            new MimeMediaTypeValue(mimeFormat));
        //#endregion

        //#region generated-natural-language-supported
        public static Attribute GeneratedNaturalLanguageSupported(params string[] languages) => new Attribute(AttributeName.GeneratedNaturalLanguageSupported,
            languages.Select(language => new NaturalLanguageValue(language)).ToArray());
        //#endregion

        //#region ipp-versions-supported
        public static Attribute IppVersionsSupported(params string[] versions) => new Attribute(AttributeName.IppVersionsSupported,
            versions.Select(version => new KeywordValue(version)).ToArray());
        //#endregion

        //#region natural-language-configured
        public static Attribute NaturalLanguageConfigured(string language) => new Attribute(AttributeName.NaturalLanguageConfigured,
            new NaturalLanguageValue(language));
        //#endregion

        //#region operations-supported
        public static Attribute OperationsSupported(params OperationId[] operations) => new Attribute(AttributeName.OperationsSupported,
            operations.Select(operation => new EnumValue((int)operation.Value)).ToArray());
        //#endregion

        //#region pdl-override-supported
        public static Attribute PdlOverrideSupported(string pdlOverrideSupported) => new Attribute(AttributeName.PdlOverrideSupported,
            new KeywordValue(pdlOverrideSupported));
        //#endregion

        //#region printer-is-accepting-jobs
        public static Attribute PrinterIsAcceptingJobs(bool isAcceptingJobs) => new Attribute(AttributeName.PrinterIsAcceptingJobs, new BooleanValue(isAcceptingJobs));
        //#endregion

        //#region printer-state
        public static Attribute PrinterState(PrinterState state) => new Attribute(AttributeName.PrinterState, EnumValue.Create(state));
        //#endregion

        //#region printer-state-reasons
        public static Attribute PrinterStateReasons(params string[] reasons) => new Attribute(AttributeName.PrinterStateReasons,
            reasons.Select(reason => new KeywordValue(reason)).ToArray());
        //#endregion

        //#region printer-uptime
        public static Attribute PrinterUptime(TimeSpan uptime) => new Attribute(AttributeName.PrinterUpTime, new IntegerValue((int)uptime.TotalSeconds));
        //#endregion

        //#region job-printer-up-time
        public static Attribute JobPrinterUpTime(TimeSpan uptime) => new Attribute(AttributeName.JobPrinterUpTime, new IntegerValue((int)uptime.TotalSeconds));
        //#endregion

        //#region time-at-completed
        public static Attribute TimeAtCompleted(TimeSpan? uptime) => new Attribute(AttributeName.TimeAtCompleted,
            uptime.HasValue ? (AttributeValue)new IntegerValue((int)uptime.Value.TotalSeconds) : new AttributeNoValueValue());
        //#endregion

        //#region time-at-processing
        public static Attribute TimeAtProcessing(TimeSpan? uptime) => new Attribute(AttributeName.TimeAtProcessing,
            uptime.HasValue ? (AttributeValue)new IntegerValue((int)uptime.Value.TotalSeconds) : new AttributeNoValueValue());
        //#endregion

        //#region time-at-creation
        public static Attribute TimeAtCreation(TimeSpan uptime) => new Attribute(AttributeName.TimeAtCreation, new IntegerValue((int)uptime.TotalSeconds));
        //#endregion

        //#region printer-uri-supported
        public static Attribute PrinterUriSupported(params Uri[] printerUris) => new Attribute(AttributeName.PrinterUriSupported,
            printerUris.Select(printerUri => new UriValue(new UriBuilder(printerUri).ToIppUri().Uri)).ToArray());
        //#endregion

        //#region queued-job-count
        public static Attribute QueuedJobCount(int jobCount) => new Attribute(AttributeName.QueuedJobCount, new IntegerValue(jobCount));
        //#endregion

        //#region uri-authentication-supported
        public static Attribute UriAuthenticationSupported(params string[] authenticationSchemes) => new Attribute(AttributeName.UriAuthenticationSupported,
            authenticationSchemes.Select(authenticationScheme => new KeywordValue(authenticationScheme)).ToArray());
        //#endregion

        //#region uri-security-supported
        public static Attribute UriSecuritySupported(params string[] securitySchemes) => new Attribute(AttributeName.UriSecuritySupported,
            securitySchemes.Select(securityScheme => new KeywordValue(securityScheme)).ToArray());
        //#endregion
        #endregion description attributes

        #region job template attributes
        #endregion job template attributes

        #region Misc printer attributes
        //#region printer-name
        public static Attribute PrinterName(string printerName) => new Attribute(AttributeName.PrinterName, new NameWithoutLanguageValue(printerName));
        //#endregion

        //#region multiple-operation-timeout
        public static Attribute MultipleOperationTimeout(int seconds) => new Attribute(AttributeName.MultipleOperationTimeout, new IntegerValue(seconds));
        #endregion Misc printer attributes

        #region job description attributes
        //#region multiple-document-jobs-supported
        public static Attribute MultipleDocumentJobsSupported(bool supported) => new Attribute(AttributeName.MultipleDocumentJobsSupported, new BooleanValue(supported));
        //#endregion

        //#region landscape-orientation-requested-preferred
        public static Attribute LandscapeOrientationRequestedPreferred(OrientationRequested orientation) => new Attribute(AttributeName.LandscapeOrientationRequestedPreferred, new EnumValue(orientation.Value));
        //#endregion

        //#region job-name
        public static Attribute JobName(NameWithLanguageValue jobName) => new Attribute(AttributeName.JobName, jobName);

        /// <summary>
        /// Second job-name overload for a name that carries no language tag. Both overloads use the
        /// same attribute name and differ only in the value type stored, which decides which value
        /// the encoder sees.
        /// </summary>
        public static Attribute JobName(NameWithoutLanguageValue jobName) => new Attribute(AttributeName.JobName, jobName);
        //#endregion job-name

        //#region job-printer-uri
        public static Attribute JobPrinterUri(Uri jobPrinterUri) => new Attribute(AttributeName.JobPrinterUri, new UriValue(jobPrinterUri));
        //#endregion job-printer-uri
        #endregion job description attributes

        #region printer description attributes
        //#region printer-firmware-name
        public static Attribute PrinterFirmwareName(string firmwareName) => new Attribute(AttributeName.PrinterFirmwareName, new NameWithoutLanguageValue(firmwareName));
        //#endregion

        //#region printer-firmware-string-version
        public static Attribute PrinterFirmwareStringVersion(string firmwareVersion) => new Attribute(AttributeName.PrinterFirmwareStringVersion, new TextWithoutLanguageValue(firmwareVersion));
        //#endregion

        //#region printer-make-and-model
        public static Attribute PrinterMakeAndModel(string printerMakeAndModel) => new Attribute(AttributeName.PrinterMakeAndModel, new TextWithoutLanguageValue(printerMakeAndModel));
        //#endregion
        #endregion printer description attributes

        #region media attributes
        //#region media-supported
        public static Attribute MediaSupported(params string[] supportedMedia) => new Attribute(AttributeName.MediaSupported,
            supportedMedia.Select(medium => new KeywordValue(medium)).ToArray());
        //#endregion

        //#region media-ready
        public static Attribute MediaReady(params string[] readyMedia) => new Attribute(AttributeName.MediaReady,
            readyMedia.Select(medium => new KeywordValue(medium)).ToArray());
        //#endregion
        #endregion media attributes

        #region Misc printer attributes
        //#region pages-per-minute
        public static Attribute PagesPerMinute(int pagesPerMinute) => new Attribute(AttributeName.PagesPerMinute, new IntegerValue(pagesPerMinute));
        //#endregion

        //#region pages-per-minute-color
        public static Attribute PagesPerMinuteColor(int pagesPerMinute) => new Attribute(AttributeName.PagesPerMinuteColor, new IntegerValue(pagesPerMinute));
        //#endregion
        #endregion Misc printer attributes

        #region media attributes
        //#region media-default
        public static Attribute MediaDefault(string defaultMedium) => new Attribute(AttributeName.MediaDefault, new KeywordValue(defaultMedium));
        //#endregion

        //#region copies-supported
        public static Attribute CopiesSupported(int minNumberOfCopies, int maxNumberOfCopies) => new Attribute(AttributeName.CopiesSupported,
            new RangeOfIntegerValue(new RangeOfInteger(minNumberOfCopies, maxNumberOfCopies)));
        //#endregion

        //#region media-source
        public static Attribute MediaSource(params string[] mediaSources) => new Attribute(AttributeName.MediaSource,
            mediaSources.Select(mediaSource => new KeywordValue(mediaSource)).ToArray());
        //#endregion

        //#region media-source-default
        public static Attribute MediaSourceDefault(MediaSource defaultMediaSource) => new Attribute(AttributeName.MediaSourceDefault, new KeywordValue(defaultMediaSource.Value));
        //#endregion

        //#region media-source-supported
        public static Attribute MediaSourceSupported(params string[] supportedMediase) => new Attribute(AttributeName.MediaSourceSupported,
            supportedMediase.Select(sourceMedia => new KeywordValue(sourceMedia)).ToArray());
        //#endregion

        //#region mopria-certified
        public static Attribute MopriaCertified (string version) => new Attribute(AttributeName.MopriaCertified, new TextWithoutLanguageValue(version));
        #endregion media attributes


        #region Misc printer attributes
        //#region copies-default
        public static Attribute CopiesDefault(int copies) => new Attribute(AttributeName.CopiesDefault, new IntegerValue(copies));
        //#endregion

        //#region copies
        public static Attribute Copies(int copies) => new Attribute(AttributeName.Copies, new IntegerValue(copies));


        //#region ipp-features-supported
        public static Attribute IppFeaturesSupported(params string[] features) => new Attribute(AttributeName.IppFeaturesSupported,features.Select(f=>new TextWithoutLanguageValue(f)).ToArray());
        #endregion Misc printer attributes

        #region job template attributes
        //#region job-creation-attributes-supported
        public static Attribute JobCreationAttributesSupported(params AttributeName[] supportedAttributes)=> new Attribute(AttributeName.JobCreationAttributesSupported,supportedAttributes.Select(supportedAttribute=>new KeywordValue(supportedAttribute.Value)).ToArray());
        //#endregion

        //#region media-collection-supported
        public static Attribute MediaCollectionSupported(params AttributeName[] supportedAttributes) => new Attribute(AttributeName.MediaCollectionSupported, supportedAttributes.Select(supportedAttribute => new KeywordValue(supportedAttribute.Value)).ToArray());
        //#endregion

        //#region media-top-margin-supported
        public static Attribute MediaTopMarginSupported(params int[] margins) => new Attribute(AttributeName.MediaTopMarginSupported, margins.Select(margin => new IntegerValue(margin)).ToArray());
        //#endregion

        //#region media-left-margin-supported
        public static Attribute MediaLeftMarginSupported(params int[] margins) => new Attribute(AttributeName.MediaLeftMarginSupported, margins.Select(margin => new IntegerValue(margin)).ToArray());
        //#endregion

        //#region media-right-margin-supported
        public static Attribute MediaRightMarginSupported(params int[] margins) => new Attribute(AttributeName.MediaRightMarginSupported, margins.Select(margin => new IntegerValue(margin)).ToArray());
        //#endregion

        //#region media-bottom-margin-supported
        public static Attribute MediaBottomMarginSupported(params int[] margins) => new Attribute(AttributeName.MediaBottomMarginSupported, margins.Select(margin => new IntegerValue(margin)).ToArray());
        //#endregion

        //#region media-type-supported
        public static Attribute MediaTypeSupported(params string[] types) => new Attribute(AttributeName.MediaTypeSupported, types.Select(type => new KeywordValue(type)).ToArray());
        //#endregion

        //#region multiple-document-handling-supported
        public static Attribute MultipleDocumentHandlingSupported(params string[] supportedMultipleDocumentHandlingModes) => new Attribute(AttributeName.MultipleDocumentHandlingSupported,
            supportedMultipleDocumentHandlingModes.Select(supportedMultipleDocumentHandlingMode => new KeywordValue(supportedMultipleDocumentHandlingMode)).ToArray());
        //#endregion

        //#region multiple-document-handling-default
        public static Attribute MultipleDocumentHandlingDefault(string defaultMultipleDocumentHandlingMode) => new Attribute(AttributeName.MultipleDocumentHandlingDefault,
            new KeywordValue(defaultMultipleDocumentHandlingMode));
        //#endregion

        //#region orientation-requested-default
        public static Attribute OrientationRequestedDefault(OrientationRequested orientation) => new Attribute(AttributeName.OrientationRequestedDefault, new EnumValue(orientation.Value));
        //#endregion

        //#region orientation-requested
        public static Attribute OrientationRequested(OrientationRequested orientation) => new Attribute(AttributeName.OrientationRequested, new EnumValue(orientation.Value));
        //#endregion

        //#region orientation-requested-supported
        public static Attribute OrientationRequestedSupported(params OrientationRequested[] orientations) => new Attribute(AttributeName.OrientationRequestedSupported, orientations.Select(orientation => new EnumValue(orientation.Value)).ToArray());
        //#endregion

        //#region printer-resolution-default
        public static Attribute PrinterResolutionDefault(Resolution printerResolution) => new Attribute(AttributeName.PrinterResolutionDefault,
            new ResolutionValue(printerResolution));
        //#endregion

        //#region printer-resolution-supported
        public static Attribute PrinterResolutionSupported(params Resolution[] printerResolutions) => new Attribute(AttributeName.PrinterResolutionSupported,
            printerResolutions.Select(printerResolution => new ResolutionValue(printerResolution)).ToArray());
        //#endregion

        //#region pwg-raster-document-resolution-supported
        public static Attribute PwgRasterDocumentResolutionSupported(params Resolution[] resolutions) => new Attribute(AttributeName.PwgRasterDocumentResolutionSupported,
            resolutions.Select(resolution => new ResolutionValue(resolution)).ToArray());
        //#endregion

        //#region pwg-raster-document-type-supported
        public static Attribute PwgRasterDocumentTypeSupported(params string[] types) => new Attribute(AttributeName.PwgRasterDocumentTypeSupported,
            types.Select(type => new KeywordValue(type)).ToArray());
        //#endregion

        //#region output-bin-default
        public static Attribute OutputBinDefault(string outputBin) => new Attribute(AttributeName.OutputBinDefault, new KeywordValue(outputBin));
        //# endregion

        //#region output-bin-supported
        public static Attribute OutputBinSupported(params string[] outputBins) => new Attribute(AttributeName.OutputBinSupported,
            outputBins.Select(outputBin => new KeywordValue(outputBin)).ToArray());
        //#endregion

        //#region output-mode-default
        public static Attribute OutputModeDefault(ColorMode outputMode) => new Attribute(AttributeName.OutputModeDefault,
            new KeywordValue(outputMode.Value));
        //# endregion

        //#region output-mode-supported
        public static Attribute OutputModeSupported(params ColorMode[] outputModes) => new Attribute(AttributeName.OutputModeSupported,
            outputModes.Select(outputMode => new KeywordValue(outputMode.Value)).ToArray());
        //#endregion

        //#region page-ranges-supported
        public static Attribute PageRangesSupported(bool pageRangesSupported) => new Attribute(AttributeName.PageRangesSupported, new BooleanValue(pageRangesSupported));
        //#endregion

        //#region pdf-k-octets-supported
        public static Attribute PdfKOctetsSupported(int lower, int upper) => new Attribute(AttributeName.PdfKOctetsSupported, new RangeOfIntegerValue(new RangeOfInteger(lower, upper)));
        //#endregion

        //#region pdf-versions-supported
        public static Attribute PdfVersionsSupported(params string[] pdfVersions) => new Attribute(AttributeName.PdfVersionsSupported,
            pdfVersions.Select(pdfVersion => new KeywordValue(pdfVersion)).ToArray());
        //#endregion

        //#region print-color-mode-supported
        public static Attribute PrintColorModeSupported(params ColorMode[] colorModes) => new Attribute(AttributeName.PrintColorModeSupported,
            colorModes.Select(colorMode => new KeywordValue(colorMode.Value)).ToArray());
        //#endregion

        //#region print-color-mode-default
        public static Attribute PrintColorModeDefault(ColorMode colorMode) => new Attribute(AttributeName.PrintColorModeDefault,
            new KeywordValue(colorMode.Value));
        //#endregion

        //#region print-color-mode
        public static Attribute PrintColorMode(ColorMode colorMode) => new Attribute(AttributeName.PrintColorMode,
            new KeywordValue(colorMode.Value));
        //#endregion

        //#region print-content-optimize-supported
        public static Attribute PrintContentOptimizeSupported(params PrintContentOptimizeMode[] modes) => new Attribute(AttributeName.PrintContentOptimizeSupported,
            modes.Select(mode => new KeywordValue(mode.Value)).ToArray());
        //#endregion

        //#region print-content-optimize-default
        public static Attribute PrintContentOptimizeDefault(PrintContentOptimizeMode mode) => new Attribute(AttributeName.PrintContentOptimizeDefault,
            new KeywordValue(mode.Value));
        //#endregion

        //#region print-rendering-intent-supported
        public static Attribute PrintRenderingIntentSupported(params string[] modes) => new Attribute(AttributeName.PrintRenderingIntentSupported,
            modes.Select(mode => new KeywordValue(mode)).ToArray());
        //#endregion

        //#region print-rendering-intent-default
        public static Attribute PrintRenderingIntentDefault(string mode) => new Attribute(AttributeName.PrintRenderingIntentDefault,
            new KeywordValue(mode));
        //#endregion

        //#region print-quality-supported
        public static Attribute PrintQualitySupported(params PrintQuality[] qualities) => new Attribute(AttributeName.PrintQualitySupported,
            qualities.Select(quality => new EnumValue(quality.Value)).ToArray());
        //#endregion

        //#region print-quality-default
        public static Attribute PrintQualityDefault(PrintQuality quality) => new Attribute(AttributeName.PrintQualityDefault,
            new EnumValue(quality.Value));
        //#endregion

        //#region print-quality
        public static Attribute PrintQuality(PrintQuality quality) => new Attribute(AttributeName.PrintQuality,
            EnumValue.Create(quality));
        //#endregion

        //#region print-scaling-default
        public static Attribute PrintScalingDefault(PrintScaling scaling) => new Attribute(AttributeName.PrintScalingDefault,
            new KeywordValue(scaling.Value));
        //#endregion

        //#region print-scaling
        public static Attribute PrintScaling(PrintScaling scaling) => new Attribute(AttributeName.PrintScaling,
            new KeywordValue(scaling.Value));
        //#endregion

        //#region print-scaling-supported
        public static Attribute PrintScalingSupported(params PrintScaling[] scalings) => new Attribute(AttributeName.PrintScalingSupported,
            scalings.Select(scaling => new KeywordValue(scaling.Value)).ToArray());
        //#endregion

        //#region printer-device-id
        public static Attribute PrinterDeviceId(string deviceId) => new Attribute(AttributeName.PrinterDeviceId,
            new TextWithoutLanguageValue(deviceId));
        //#endregion

        //#region printer-dns-sd-name
        public static Attribute PrinterDnsSdName(string printerModel) => new Attribute(AttributeName.PrinterDnsSdName,
            new NameWithoutLanguageValue(printerModel));
        //#endregion

        //#region printer-firmware-version
        public static Attribute PrinterFirmwareVersion(Version printerFirmwareVersion) => new Attribute(AttributeName.PrinterFirmwareVersion,
            new OctetStringWithUnspecifiedFormatValue(printerFirmwareVersion.ToString(4)));
        //#endregion

        //#region printer-geo-location
        public static Attribute PrinterGeoLocation(Uri printerGeolocation) => new Attribute(AttributeName.PrinterGeoLocation,
            new UriValue(printerGeolocation));
        //#endregion

        //#region printer-info
        public static Attribute PrinterInfo(string printerInfo) => new Attribute(AttributeName.PrinterInfo,
            new TextWithoutLanguageValue(printerInfo));
        //#endregion

        //#region printer-input-tray
        public static Attribute PrinterInputTray(params string[] printerInputTrays) => new Attribute(AttributeName.PrinterInputTray,
            printerInputTrays.Select(printerInputTray => new OctetStringWithUnspecifiedFormatValue(printerInputTray)).ToArray());
        //#endregion

        //#region printer-kind
        public static Attribute PrinterKind(params string[] kinds) => new Attribute(AttributeName.PrinterKind,
            kinds.Select(kind => new KeywordValue(kind)).ToArray());
        //#endregion

        //#region printer-location
        public static Attribute PrinterLocation(string printerLocation) => new Attribute(AttributeName.PrinterLocation,
            new TextWithoutLanguageValue(printerLocation));
        //#endregion

        //#region printer-more-info
        public static Attribute PrinterMoreInfo(Uri printerMoreInfoUri) => new Attribute(AttributeName.PrinterMoreInfo,
            new UriValue(printerMoreInfoUri));
        //#endregion

        //#region printer-output-tray
        public static Attribute PrinterOutputTray(params string[] printerOutputTrays) => new Attribute(AttributeName.PrinterOutputTray,
            printerOutputTrays.Select(printerOutputTray => new OctetStringWithUnspecifiedFormatValue(printerOutputTray)).ToArray());
        //#endregion

        //#region printer-supply-info-uri
        public static Attribute PrinterSupplyInfoUri(Uri printerSupplyInfoUri)
        {
            // The discard assignment with a throw expression rejects null before any value is
            // built. The caller then gets an ArgumentNullException that names printerSupplyInfoUri
            // at the point of the call.
            _ = printerSupplyInfoUri ?? throw new ArgumentNullException(nameof(printerSupplyInfoUri));

            // Builds a single-value attribute. The URI is wrapped as given, without the UriBuilder
            // conversion that PrinterUriSupported applies.
            return new Attribute(AttributeName.PrinterSupplyInfoUri, new UriValue(printerSupplyInfoUri));
        }
        #endregion

        //#region printer-uuid
        public static Attribute PrinterUuid(Uri printerUuid)
        {
            // Checks for null first, so a missing UUID URI fails here with ArgumentNullException
            // naming printerUuid.
            _ = printerUuid ?? throw new ArgumentNullException(nameof(printerUuid));

            // Stores the UUID URI unchanged as the attribute's one UriValue.
            return new Attribute(AttributeName.PrinterUuid, new UriValue(printerUuid));
        }
        //#endregion printer-uuid

        #region job template attributes
        //#region sides-default
        public static Attribute SidesDefault(DuplexMode duplexMode)
        {
            // A null duplex mode is rejected here, because reading duplexMode.Value below would
            // otherwise fail with a less specific exception.
            _ = duplexMode ?? throw new ArgumentNullException(nameof(duplexMode));

            // The default sides value is stored as a keyword taken from the duplex mode's string
            // Value, not as an enum number.
            return new Attribute(AttributeName.SidesDefault, new KeywordValue(duplexMode.Value));
        }
        //#endregion

        //#region sides
        public static Attribute Sides(DuplexMode duplexMode)
        {
            // The same null guard as SidesDefault, applied before Value is read.
            _ = duplexMode ?? throw new ArgumentNullException(nameof(duplexMode));

            // Produces the single keyword value for the sides attribute itself, using the same
            // Value string as SidesDefault.
            return new Attribute(AttributeName.Sides, new KeywordValue(duplexMode.Value));
        }
        //#endregion

        //#region sides-supported
        public static Attribute SidesSupported(params DuplexMode[] duplexModes)
        {
            // Guards only the array reference. A null element inside the array is not checked
            // here, and reading its Value would throw inside the Select.
            _ = duplexModes ?? throw new ArgumentNullException(nameof(duplexModes));

            // Each duplex mode becomes one KeywordValue in input order, and duplicates are kept.
            // An empty array gives an attribute with no values.
            return new Attribute(AttributeName.SidesSupported, duplexModes.Select(duplexMode => new KeywordValue(duplexMode.Value)).ToArray());
        }
        //#endregion
        #endregion job template attributes

        #region printer description attributes
        //#region urf-supported
        public static Attribute UrfSupported(params string[] urfs)
        {
            // Rejects a null array before Select runs, so the exception names urfs.
            _ = urfs ?? throw new ArgumentNullException(nameof(urfs));

            // Stores each string as a KeywordValue in input order. The strings are passed through
            // without checking or splitting.
            return new Attribute(AttributeName.UrfSupported,urfs.Select(urf => new KeywordValue(urf)).ToArray());
        }
        #endregion printer description attributes

        #region job template attributes
        //#region finishings-default
        public static Attribute FinishingsDefault(params Finishing[] finishings)
        {
            // Rejects a null array. An empty array is allowed and handled below.
            _ = finishings ?? throw new ArgumentNullException(nameof(finishings));

            // An empty array does not give an empty attribute: it yields exactly one value, the
            // enum form of Finishing.None. Otherwise each finishing becomes one EnumValue through
            // the EnumValue.Create method group, in input order with duplicates kept. For example,
            // two finishings give two values, and none gives one None value.
            return finishings.Length == 0
                ? new Attribute(AttributeName.FinishingsDefault, EnumValue.Create(Finishing.None))
                : new Attribute(AttributeName.FinishingsDefault, finishings.Select(EnumValue.Create).ToArray());
        }
        //#endregion

        //#region finishings-supported
        public static Attribute FinishingsSupported(params Finishing[] finishings)
        {
            // The same null rule as FinishingsDefault. Only the array reference is checked.
            _ = finishings ?? throw new ArgumentNullException(nameof(finishings));

            // Uses the same empty-to-None rule as FinishingsDefault, so the supported list always
            // holds at least one value. Calling FinishingsSupported() with no arguments gives a
            // single None entry, not zero values.
            return finishings.Length == 0
                ? new Attribute(AttributeName.FinishingsSupported, EnumValue.Create(Finishing.None))
                : new Attribute(AttributeName.FinishingsSupported, finishings.Select(EnumValue.Create).ToArray());
        }
        //#endregion

        //#region finishings
        public static Attribute Finishings(params Finishing[] finishings)
        {
            // Null guard for the requested finishings array.
            _ = finishings ?? throw new ArgumentNullException(nameof(finishings));

            // With no finishings requested, the attribute carries one None value. With, for
            // example, three finishings it carries three EnumValues in the given order.
            return finishings.Length == 0
                ? new Attribute(AttributeName.Finishings, EnumValue.Create(Finishing.None))
                : new Attribute(AttributeName.Finishings, finishings.Select(EnumValue.Create).ToArray());
        }
        #endregion job template attributes

        #region operation attributes
        //#region requesting-user-name
        public static Attribute RequestingUserName(string userName, NaturalLanguageValue naturalLanguage = null)
        {
            // The language argument decides the value type. Leaving it null, which is the default,
            // gives a plain name with no language tag.
            if (naturalLanguage == null)
            {
                // The user name string is wrapped as given. It is not checked for null or empty
                // here.
                return new Attribute(AttributeName.RequestingUserName, new NameWithoutLanguageValue(userName));
            }
            else
            {
                // Pairs the language's Value string with the user name in a StringWithLanguage, so
                // the encoded name carries its language tag alongside it.
                return new Attribute(AttributeName.RequestingUserName,
                    new NameWithLanguageValue(new StringWithLanguage(naturalLanguage.Value, userName)));
            }
        }
        //#endregion

        //#region requesting-user-uri
        public static Attribute RequestingUserUri(string requestingUserUri) => new Attribute(AttributeName.RequestingUserUri, new KeywordValue(requestingUserUri));
        //#endregion
        #endregion operation attributes

        #region printer description attributes
        //#region output-device-uuid
        public static Attribute OutputDeviceUuid(Uri outputDeviceUuid) => new Attribute(AttributeName.OutputDeviceUuid, new UriValue(outputDeviceUuid));
        //#endregion

        //#region output-device-job-state
        public static Attribute OutputDeviceJobState(JobState jobState) => new Attribute(AttributeName.OutputDeviceJobState, EnumValue.Create(jobState));
        //#endregion

        //#region output-device-job-state-reasons
        public static Attribute OutputDeviceJobStateReasons(params string[] reasons) => new Attribute(AttributeName.OutputDeviceJobStateReasons,
            reasons.Select(reason => new KeywordValue(reason)).ToArray());
        //#endregion

        //#region output-device-document-state
        public static Attribute OutputDeviceDocumentState(DocumentState documentState) => new Attribute(AttributeName.OutputDeviceDocumentState, EnumValue.Create(documentState));
        //#endregion

        //#region output-device-document-state-reasons
        public static Attribute OutputDeviceDocumentStateReasons(params string[] reasons) => new Attribute(AttributeName.OutputDeviceDocumentStateReasons,
            reasons.Select(reason => new KeywordValue(reason)).ToArray());
        //#endregion
        #endregion printer description attributes

        #region job description attributes
        //#region job-id
        public static Attribute JobId(int jobId) => new Attribute(AttributeName.JobId, new IntegerValue(jobId));
        //#endregion

        //#region job-uri
        public static Attribute JobUri(Uri jobUri) => new Attribute(AttributeName.JobUri, new UriValue(jobUri));
        //#endregion

        //#region document-number
        public static Attribute DocumentNumber(int documentNumber) => new Attribute(AttributeName.DocumentNumber, new IntegerValue(documentNumber));
        #endregion

        #region operation attributes
        //#region printer-uri
        public static Attribute PrinterUri(Uri printerUri) => new Attribute(AttributeName.PrinterUri, new UriValue(printerUri));
        //#endregion printer-uri

        //#region requested-attributes
        public static Attribute RequestedAttributes(params string[] requestedAttributes) => new Attribute(AttributeName.RequestedAttributes, requestedAttributes.Select(attribute => new KeywordValue(attribute)).ToArray());
        //#endregion

        //#region feed-orientation-default
        public static Attribute FeedOrientationDefault(string feedOrientation) => new Attribute(AttributeName.FeedOrientationDefault, new KeywordValue(feedOrientation));
        //#endregion

        //#region feed-orientation-supported
        public static Attribute FeedOrientationSupported(params string[] feedOrientations) => new Attribute(AttributeName.FeedOrientationSupported,
            feedOrientations.Select(feedOrientation => new KeywordValue(feedOrientation)).ToArray());
        //#endregion
        #endregion operation attributes

        #region job template attributes
        //#region job-state
        public static Attribute JobState(JobState jobState) => new Attribute(AttributeName.JobState, EnumValue.Create(jobState));
        //#endregion

        //#region job-state-reasons
        public static Attribute JobStateReasons(params string[] reasons) => new Attribute(AttributeName.JobStateReasons,
            reasons.Select(reason => new KeywordValue(reason)).ToArray());
        //#endregion
        #endregion job template attributes

        #region operation attributes
        //#region document-password-supported
        public static Attribute DocumentPasswordSupported(int documentPasswordMaximumLength) => new Attribute(AttributeName.DocumentPasswordSupported, new IntegerValue(documentPasswordMaximumLength));
        //#endregion

        //#region ipp-attribute-fidelity
        public static Attribute IppAttributeFidelity(bool ippAttributeFidelity) => new Attribute(AttributeName.IppAttributeFidelity, new BooleanValue(ippAttributeFidelity));
        //#endregion

        //#region overrides-supported
        public static Attribute OverridesSupported(params string[] overrides) => new Attribute(AttributeName.OverridesSupported, overrides.Select(@override => new KeywordValue(@override)).ToArray());
        #endregion

        #region job query operation attributes
        //#region which-jobs
        public static Attribute WhichJobs(string whichJobs) => new Attribute(AttributeName.WhichJobs, new KeywordValue(whichJobs));
        //#endregion

        //#region my-jobs
        public static Attribute MyJobs(bool my) => new Attribute(AttributeName.MyJobs, new BooleanValue(my));
        //#endregion
        #endregion job query operation attributes

        #region operation attributes
        //#region charset
        public static Attribute Charset(CharsetValue value) => new Attribute(AttributeName.Charset, value);

        /// <summary>
        /// String overload that wraps the charset text and calls the CharsetValue overload, so both
        /// forms build the same one-value attribute.
        /// </summary>
        public static Attribute Charset(string charset) => Charset(new CharsetValue(charset));
        //#endregion

        //#region natural-language
        public static Attribute NaturalLanguage(NaturalLanguageValue value) => new Attribute(AttributeName.NaturalLanguage, value);

        /// <summary>
        /// Wraps the language string in a NaturalLanguageValue and defers to the value overload.
        /// The string is not checked here.
        /// </summary>
        public static Attribute NaturalLanguage(string language) => NaturalLanguage(new NaturalLanguageValue(language));
        //#endregion

        //#region job-originating-user-name
        public static Attribute JobOriginatingUserName(NameWithLanguageValue value) => new Attribute(AttributeName.JobOriginatingUserName, value);
        #endregion

        /// <summary>
        /// The single entry point for values. The constructor and collection initializers both use
        /// it, which keeps collection grouping the same for every source.
        /// </summary>
        public void Add(AttributeValue value)
        {
            // A begin-collection marker is never stored itself. It is replaced by a new, empty
            // CollectionValue that will receive the values that follow.
            var valueToAdd = value is BeginCollectionValue ? new CollectionValue() : value;
            // Only the last stored entry is checked. On an empty list LastOrDefault returns null
            // and the pattern fails, so the first value always goes to the top level. Once the
            // last collection reports IsEnded, later values go to the top level again.
            if (values.LastOrDefault() is CollectionValue collection && !collection.IsEnded)
            {
                // Hands the value, which may itself be a new CollectionValue, to the open
                // collection. How it is placed or nested further is decided by
                // CollectionValue.Add. Trace: adding Integer 5, then a begin marker, then Keyword
                // k gives [5], then [5, C{}], then [5, C{k}].
                collection.Add(valueToAdd);
            }
            else
            {
                // Either no collection is open or the last collection has ended, so the value
                // becomes a new top-level entry. A new CollectionValue stored here becomes the
                // open target for the values that follow.
                values.Add(valueToAdd);
            }
        }

        /// <summary>
        /// Non-generic enumeration walks the flattened Values snapshot, so a foreach over the
        /// attribute sees the members of each collection instead of the CollectionValue objects,
        /// and calling Add during the loop does not affect it.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => Values.GetEnumerator();

        /// <summary>
        /// Formats the stored list and not the flattened one, so each collection is printed through
        /// its own ToString as one item. The result is the name, a colon and the values joined by
        /// ", ", for example "Name: v1, v2".
        /// </summary>
        public override string ToString() => $"{Name}: " + string.Join(", ", values);
    }
}
