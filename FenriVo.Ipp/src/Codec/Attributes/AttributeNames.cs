/*
 * Holds fixed IPP attribute names: four group names, and three lists of the single attribute names
 * that belong to the job-template, job-description and printer-description groups. Every field is
 * static and read-only and is built once, when the class is first used, so all callers share the
 * same instances. Nothing in the code links a group name to its list; the pairing is by meaning
 * only. A caller that meets one of these group names can use the matching list to expand it into
 * concrete names.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes
{
    public static class AttributeNames
    {
        /// <summary>
        /// The group name that stands for every attribute; unlike the other three group names, it
        /// has no matching name list in this class.
        /// </summary>
        public static readonly AttributeName All = new AttributeName("all");

        public static readonly AttributeName JobTemplateAttribute = new AttributeName("job-template");

        public static readonly AttributeName JobDescriptionAttribute = new AttributeName("job-description");

        public static readonly AttributeName PrinterDescriptionAttribute = new AttributeName("printer-description");

        /// <summary>
        /// Static readonly fields initialize in declaration order, so this array must stay below
        /// All and the three group fields it references; moved above them, it would be filled with
        /// nulls.
        /// </summary>
        public static readonly IReadOnlyCollection<AttributeName> SupportedAttributeGroups = new[]
            {All, PrinterDescriptionAttribute, JobDescriptionAttribute, JobTemplateAttribute};

        /// <summary>
        /// Names come in threes, the attribute itself plus its default and supported forms, for
        /// eight attributes; page ranges add only the supported form, giving 25 entries.
        /// Multiple-document-handling lists supported before default, the others default before
        /// supported.
        /// </summary>
        public static readonly IReadOnlyCollection<AttributeName> JobTemplateAttributeNames = new[]
        {
            AttributeName.MultipleDocumentHandling,
            AttributeName.MultipleDocumentHandlingSupported,
            AttributeName.MultipleDocumentHandlingDefault,

            AttributeName.Copies,
            AttributeName.CopiesDefault,
            AttributeName.CopiesSupported,

            AttributeName.Finishings,
            AttributeName.FinishingsDefault,
            AttributeName.FinishingsSupported,

            AttributeName.PageRangesSupported,

            AttributeName.Sides,
            AttributeName.SidesDefault,
            AttributeName.SidesSupported,

            AttributeName.OrientationRequested,
            AttributeName.OrientationRequestedDefault,
            AttributeName.OrientationRequestedSupported,

            AttributeName.Media,
            AttributeName.MediaDefault,
            AttributeName.MediaSupported,

            AttributeName.PrinterResolution,
            AttributeName.PrinterResolutionDefault,
            AttributeName.PrinterResolutionSupported,

            AttributeName.PrintQuality,
            AttributeName.PrintQualityDefault,
            AttributeName.PrintQualitySupported
        };

        /// <summary>
        /// Job-level names: identity, size and progress counts, state and messages, the time and
        /// date-time pairs for creation, processing and completion, plus the charset and
        /// natural-language names.
        /// </summary>
        public static readonly IReadOnlyCollection<AttributeName> JobDescriptionAttributeNames = new[]
        {
            AttributeName.JobImpressions,
            AttributeName.JobKOctets,
            AttributeName.JobMediaSheets,
            AttributeName.JobName,
            AttributeName.Charset,
            AttributeName.NaturalLanguage,
            AttributeName.DateTimeAtCompleted,
            AttributeName.DateTimeAtCreation,
            AttributeName.DateTimeAtProcessing,
            AttributeName.JobDetailedStatusMessages,
            AttributeName.JobDocumentAccessErrors,
            AttributeName.JobId,
            AttributeName.JobImpressionsCompleted,
            AttributeName.JobKOctetsProcessed,
            AttributeName.JobMediaSheetsCompleted,
            AttributeName.JobMessageFromOperator,
            AttributeName.JobMoreInfo,
            AttributeName.JobOriginatingUserName,
            AttributeName.JobPrinterUpTime,
            AttributeName.JobPrinterUri,
            AttributeName.JobState,
            AttributeName.JobStateMessage,
            AttributeName.JobStateReasons,
            AttributeName.JobUri,
            AttributeName.NumberOfDocuments,
            AttributeName.NumberOfInterveningJobs,
            AttributeName.OutputDeviceAssigned,
            AttributeName.TimeAtCompleted,
            AttributeName.TimeAtCreation,
            AttributeName.TimeAtProcessing
        };

        /// <summary>
        /// Printer-level names covering identity, capabilities such as supported formats, versions
        /// and operations, and live state such as printer-state and queued-job-count, in one flat
        /// array.
        /// </summary>
        public static readonly IReadOnlyCollection<AttributeName> PrinterDescriptionAttributeNames = new[]
        {
            AttributeName.CharsetConfigured,
            AttributeName.CharsetSupported,
            AttributeName.ColorSupported,
            AttributeName.CompressionSupported,
            AttributeName.DocumentFormatDefault,
            AttributeName.DocumentFormatSupported,
            AttributeName.GeneratedNaturalLanguageSupported,
            AttributeName.IppVersionsSupported,
            AttributeName.MultipleDocumentJobsSupported,
            AttributeName.MultipleOperationTimeout,
            AttributeName.NaturalLanguageConfigured,
            AttributeName.OperationsSupported,
            AttributeName.PdlOverrideSupported,
            AttributeName.PrinterInfo,
            AttributeName.PrinterLocation,
            AttributeName.PrinterMakeAndModel,
            AttributeName.PrinterMoreInfo,
            AttributeName.PrinterName,
            AttributeName.PagesPerMinute,
            AttributeName.PagesPerMinuteColor,
            AttributeName.PrinterIsAcceptingJobs,
            AttributeName.PrinterState,
            AttributeName.PrinterStateReasons,
            AttributeName.PrinterUpTime,
            AttributeName.PrinterUriSupported,
            AttributeName.QueuedJobCount,
            AttributeName.UriAuthenticationSupported,
            AttributeName.UriSecuritySupported
        };
    }
}
