/*
 * Answers an IPP Get-Printer-Attributes request by describing the first printer from the printer
 * service. ProcessRequestAsync rejects a request whose document format the printer does not list,
 * then reads the printer's jobs through a JobService and builds a response with operation,
 * unsupported and printer attribute groups. MapToPrinterAttributeGroup builds every printer
 * attribute, then keeps only those the client asked for, after expanding the group names. The
 * media helpers turn media names into collection values through the media service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.Ipp.Logic.Jobs.Internal;
using FenriVo.Ipp.Logic.Printers;
using Attribute = FenriVo.Ipp.Codec.Attributes.Attribute;

namespace FenriVo.Ipp.Logic.Processors
{
    /// <summary>
    /// Has no per-request state beyond the injected submission service, so one instance can serve
    /// repeated calls.
    /// </summary>
    public sealed class GetPrinterAttributesRequestProcessor : IRequestProcessor
    {
        /// <summary>
        /// Passed to each JobService the processor creates, and to the Create-Job processor whose
        /// supported attribute list is reported back to the client.
        /// </summary>
        private readonly ISubmissionService submissionService;

        /// <summary>
        /// Member names reported as media-col-supported. They match the keys that
        /// MapToMediaCollection places in each media collection, so the two lists should change
        /// together.
        /// </summary>
        private static readonly IReadOnlyCollection<AttributeName>
            SupportedMediaCollectionAttributes
                = new[]
                {
                    AttributeName.MediaSize,
                    AttributeName.MediaBottomMargin,
                    AttributeName.MediaLeftMargin,
                    AttributeName.MediaRightMargin,
                    AttributeName.MediaTopMargin,
                    AttributeName.MediaType,
                    AttributeName.MediaSource,
                    AttributeName.MediaSourceProperties
                };

        /// <summary>
        /// Operation attributes this processor recognizes. The Create-Job processor's list of the
        /// same kind is what the printer group advertises as job-creation-attributes-supported.
        /// </summary>
        public List<AttributeName> SupportedAttributes { get; }
            = new List<AttributeName>
            {
                AttributeName.Charset,
                AttributeName.NaturalLanguage,
                AttributeName.PrinterUri,
                AttributeName.RequestedAttributes,
                AttributeName.RequestingUserName
            };

        /// <summary>Gets the requested attributes if no overriding collection was specified.</summary>
        private static IReadOnlyCollection<AttributeName> DefaultRequestedAttributes { get; }
            = new[] {AttributeNames.All};

        /// <summary>
        /// No null check is made here, so a null service surfaces only when jobs are read or the
        /// Create-Job processor is built.
        /// </summary>
        public GetPrinterAttributesRequestProcessor(ISubmissionService submissionService)
            => this.submissionService = submissionService;

        /// <summary>
        /// Always returns a completed task, because all work runs synchronously.
        /// </summary>
        public Task<IppResponse> ProcessRequestAsync(IppRequest ippRequest)
        {
            ippRequest.ThrowIfNull(nameof(ippRequest));

            // Null when the client sent no requested-attributes. That case is later replaced by
            // DefaultRequestedAttributes, which asks for all attributes.
            var requestedAttributes = ippRequest.OperationAttributes().RequestedAttributes();

            var printerService = ServiceFactory.GetPrinterService();
            // First throws if the printer service returns no printers, so at least one printer
            // must exist; any others are ignored.
            var printer = printerService.ReadAll().First();

            // The format check applies only when the client named a document format. An absent
            // format skips the check instead of failing.
            if(ippRequest.OperationAttributes().DocumentFormat() != null &&
               !printer.SupportedFormats.Contains(ippRequest.OperationAttributes().DocumentFormat()))
            {
                // Returns before any job lookup, so an unsupported format never touches the
                // submission service.
                return Task.FromResult(this.GetMinimalErrorResponse(StatusCode.ClientErrorDocumentFormatNotSupported, ippRequest));
            }

            // A fresh JobService per request wraps the shared submission service.
            IJobService jobService = new JobService(submissionService);

            // Only IppSubmissionException is turned into a response. Other exceptions, such as an
            // empty media or format list reaching First, propagate to the caller.
            try
            {
                // The job list is used only for its count, which becomes queued-job-count.
                var jobsForPrinter = jobService.ReadByPrinterUri(this.GetPrinterUri(ippRequest));

                // Groups are added in order: operation attributes, then unsupported attributes,
                // then the printer group below.
                var ippResponse = new IppResponse(StatusCode.SuccessfulOk, ippRequest.RequestId)
                {AttributeGroups = {this.GetOperationAttributes(ippRequest), this.GetUnsupportedAttributes(ippRequest)}};

                ippResponse.AttributeGroups.Add(MapToPrinterAttributeGroup(printer,
                    jobsForPrinter, requestedAttributes ?? DefaultRequestedAttributes));

                return Task.FromResult(ippResponse);
            }
            catch(IppSubmissionException)
            {
                return Task.FromResult(this.GetMinimalErrorResponse(StatusCode.ClientErrorBadRequest, ippRequest));
            }
        }

        /// <summary>
        /// Returns the printer group filtered by the requested names. The group names
        /// printer-description and job-template expand into their member names, and all returns
        /// everything. Example: a request for printer-description and media-default keeps
        /// media-default plus every attribute in PrinterDescriptionAttributeNames. Duplicates from
        /// overlapping names do no harm, because the list is only tested with Contains.
        /// </summary>
        internal AttributeGroup MapToPrinterAttributeGroup(IPrinter printer, List<IJob> jobs,
            IReadOnlyCollection<AttributeName> requestedAttributeNames)
        {
            // Copied into a list so the group expansions below never alter the caller's
            // collection.
            var requestedAttributes = requestedAttributeNames.ToList();
            // The group-name checks read the original names, so names added by one expansion
            // cannot trigger another.
            if(requestedAttributeNames.Contains(AttributeNames.PrinterDescriptionAttribute))
            {
                requestedAttributes.AddRange(AttributeNames.PrinterDescriptionAttributeNames);
            }

            if(requestedAttributeNames.Contains(AttributeNames.JobTemplateAttribute))
            {
                requestedAttributes.AddRange(AttributeNames.JobTemplateAttributeNames);
            }

            // Built in full on every call, whatever was requested. Every printer property is read
            // and the media service is consulted even when only one attribute is kept.
            // SupportedFormats.First and SupportedMedia.First require non-empty lists, and an
            // uptime of zero or less results if UpSince lies in the future.
            var allAttributes = new[]
            {
                Attribute.CharsetConfigured(CharsetValue.Utf8),
                Attribute.CharsetSupported(new[] {CharsetValue.Utf8}),
                Attribute.ColorSupported(!printer.IsMonochrome),
                Attribute.CopiesSupported(1, printer.MaxNumberOfCopies),
                Attribute.CopiesDefault(1),
                Attribute.CompressionSupported(new[] {"none"}),
                Attribute.DocumentFormatDefault(printer.SupportedFormats.First()),
                Attribute.DocumentFormatSupported(printer.SupportedFormats.ToArray()),
                Attribute.GeneratedNaturalLanguageSupported(new[] {"en-us"}),
                Attribute.IppVersionsSupported(new[] {"1.1"}),
                Attribute.NaturalLanguageConfigured("en-us"),
                Attribute.OperationsSupported(RequestProcessorFactory.SupportedOperations),
                Attribute.PdlOverrideSupported("attempted"),
                Attribute.PrinterName(printer.PrinterName),
                Attribute.PrinterFirmwareName(printer.FirmwareName),
                Attribute.PrinterFirmwareStringVersion(printer.FirmwareVersion.ToString()),
                Attribute.PrinterMakeAndModel(printer.Model),
                Attribute.PrinterIsAcceptingJobs(true),
                Attribute.PrinterState(PrinterState.Idle),
                Attribute.PrinterStateReasons(new[] {"none"}),
                Attribute.PrinterUptime(DateTime.UtcNow - printer.UpSince),
                Attribute.PrinterUriSupported(new[] {printer.PrinterUri.Value}),
                Attribute.QueuedJobCount(jobs.Count),
                Attribute.UriAuthenticationSupported(new[] {"none"}),
                Attribute.UriSecuritySupported(new[] {"none"}),
                Attribute.MultipleDocumentJobsSupported(printer.MultipleDocumentsSupported),
                Attribute.MultipleOperationTimeout(120),
                Attribute.PagesPerMinute(printer.PagesPerMinute),
                Attribute.MediaSupported(printer.SupportedMedia.ToArray()),
                Attribute.MediaReady(printer.SupportedMedia.ToArray()),
                Attribute.MediaDefault(printer.SupportedMedia.First()),
                MapToMediaCollection(AttributeName.MediaCollectionDatabase, printer.SupportedMedia),
                MapToMediaCollection(AttributeName.MediaCollectionReady, printer.SupportedMedia),
                MapToMediaCollection(AttributeName.MediaCollectionDefault, printer.SupportedMedia.Take(1)),
                Attribute.MediaCollectionSupported(SupportedMediaCollectionAttributes.ToArray()),
                Attribute.MediaSource(printer.MediaSources.ToArray()),
                Attribute.MediaSourceSupported(printer.MediaSources.ToArray()),
                Attribute.FinishingsSupported(printer.SupportedFinishings.ToArray()),
                Attribute.FinishingsDefault(printer.DefaultFinishings.ToArray()),
                Attribute.JobCreationAttributesSupported(RequestProcessorFactory
                    .GetProcessorById(OperationId.CreateJob, submissionService).SupportedAttributes.ToArray()),
                Attribute.MediaLeftMarginSupported(new[]{500}),
                Attribute.MediaRightMarginSupported(new[]{500}),
                Attribute.MediaTopMarginSupported(new[]{500}),
                Attribute.MediaBottomMarginSupported(new[]{500}),
                Attribute.MediaTypeSupported(new[]{"auto"}),
                MapToMediaSizeSupported(printer.SupportedMedia),
                Attribute.MultipleDocumentHandlingSupported(printer.SupportedMultipleDocumentHandlingModes.ToArray()),
                Attribute.LandscapeOrientationRequestedPreferred(OrientationRequested.Landscape),
                Attribute.OrientationRequestedDefault(printer.DefaultOrientation),
                Attribute.MediaSourceDefault(printer.DefaultMediaSource),
                Attribute.OrientationRequestedSupported(new[]
                {
                    OrientationRequested.None,
                    OrientationRequested.Portrait,
                    OrientationRequested.Landscape,
                    OrientationRequested.ReverseLandscape,
                    OrientationRequested.ReversePortrait,
                }),
                Attribute.OutputBinDefault("face-down"),
                Attribute.OutputBinSupported(new[] {"face-down"}),
                Attribute.OutputModeDefault(printer.DefaultColorMode),
                Attribute.OutputModeSupported(new[]
                    {
                        ColorMode.Auto,
                        ColorMode.Monochrome,
                        ColorMode.AutoMonochrome,
                        ColorMode.Color
                    }
                ),
                Attribute.PageRangesSupported(true),
                Attribute.PagesPerMinuteColor(printer.PagesPerMinute),
                Attribute.PdfKOctetsSupported(0, 62500),
                Attribute.PdfVersionsSupported(new[] { "iso-32000-1_2008" }),
                Attribute.PrintColorModeSupported(new[]
                {
                    ColorMode.Auto,
                    ColorMode.Monochrome,
                    ColorMode.AutoMonochrome,
                    ColorMode.Color
                }),
                Attribute.PrintContentOptimizeSupported(new[] {PrintContentOptimizeMode.Auto}),
                Attribute.PrintContentOptimizeDefault(PrintContentOptimizeMode.Auto),
                Attribute.PrintQualitySupported(new[] {PrintQuality.Normal}),
                Attribute.PrintQualityDefault(printer.DefaultPrintQuality),
                Attribute.PrintScalingDefault(printer.DefaultScaling),
                Attribute.PrintScalingSupported(new[]
                {
                    PrintScaling.Auto,
                    PrintScaling.AutoFit,
                    PrintScaling.Fill,
                    PrintScaling.Fit,
                    PrintScaling.None,
                }),
                Attribute.PrinterDeviceId("nan"),
                Attribute.PrinterDnsSdName(printer.Model),
                Attribute.PrinterFirmwareVersion(printer.FirmwareVersion),
                Attribute.PrinterGeoLocation(printer.Geolocation),
                Attribute.PrinterInfo(printer.Model),
                Attribute.PrinterInputTray(printer.InputTrays.Values.ToArray()),
                Attribute.PrinterKind(new[] {"document", "envelope", "postcard"}),
                Attribute.PrinterLocation(printer.Location),
                Attribute.PrinterMoreInfo(printer.MoreInfoUri),
                Attribute.PrinterOutputTray(printer.OutputTrays.Values.ToArray()),
                Attribute.PrinterResolutionDefault(printer.Resolution),
                Attribute.PrinterResolutionSupported(new []{printer.Resolution}),
                Attribute.PrinterSupplyInfoUri(printer.MoreInfoUri),
                Attribute.PrinterUuid(printer.Uuid),
                Attribute.SidesDefault(printer.DefaultDuplexMode),
                Attribute.SidesSupported(printer.SupportedDuplexModes.ToArray()),
                Attribute.UrfSupported(new[] {"CP255", "DM1", "FN3-4-5-8-20", "IS1-4", "OB10", "PQ4", "RS300", "SRGB24", "V1.4", "W8"})
            };

            // When all is present, the full array is returned unfiltered. Otherwise, each
            // attribute is kept when its name appears in the expanded list, in the order of
            // allAttributes rather than the order of the request.
            return AttributeGroup.Printer(requestedAttributeNames.Contains(AttributeNames.All)
                ? allAttributes
                : allAttributes.Where(attribute => requestedAttributes.Contains(attribute.Name)).ToArray());
        }

        /// <summary>
        /// Produces one collection value per media name, in input order. Names the media service
        /// cannot find yield an empty collection, so the count always equals the input count.
        /// Example: two names, one unknown, give one filled collection and one empty one. Called
        /// with Take(1) for the default, it yields at most one entry.
        /// </summary>
        private static Attribute MapToMediaCollection(AttributeName attributeName,
            IEnumerable<string> supportedMedia)
        {
            // Fetched once per call and shared by every lookup in the projection.
            var mediaService = ServiceFactory.GetMediaService();

            return new Attribute(
                attributeName,
                supportedMedia.Select(supportedMedium =>
                    {
                        // A null result means the media name is unknown to the service; it is not
                        // treated as an error.
                        var media = mediaService.Find(supportedMedium);
                        if(media == null)
                        {
                            // An empty placeholder keeps the position of the unknown name instead
                            // of dropping it.
                            return new CollectionValue();
                        }

                        // The nested media-size and media-source-properties builders produce
                        // sub-collections. Their key sets follow
                        // SupportedMediaCollectionAttributes, apart from the nested members.
                        return new CollectionValueBuilder
                        {
                            {
                                AttributeName.MediaSize,
                                new CollectionValueBuilder
                                {
                                    {AttributeName.XDimension, new IntegerValue(media.Dimensions.X)},
                                    {AttributeName.YDimension, new IntegerValue(media.Dimensions.Y)}
                                }
                            },
                            {AttributeName.MediaBottomMargin, new IntegerValue(media.Margins.Bottom)},
                            {AttributeName.MediaLeftMargin, new IntegerValue(media.Margins.Left)},
                            {AttributeName.MediaRightMargin, new IntegerValue(media.Margins.Right)},
                            {AttributeName.MediaTopMargin, new IntegerValue(media.Margins.Top)},
                            {AttributeName.MediaType, new KeywordValue(media.Type)},
                            {AttributeName.MediaSource, new KeywordValue(media.Source.Name)},
                            {
                                AttributeName.MediaSourceProperties,
                                new CollectionValueBuilder
                                {
                                    {AttributeName.MediaSourceFeedDirection, new KeywordValue(media.Source.FeedDirection)},
                                    {AttributeName.MediaSourceFeedOrientation, new EnumValue(media.Source.FeedOrientation.Value)},
                                }
                            }
                        };
                    }
                ).ToArray()
            );
        }

        /// <summary>
        /// Same mapping as MapToMediaCollection, but each entry holds only the x and y dimensions.
        /// Unknown names again become empty collections.
        /// </summary>
        private static Attribute MapToMediaSizeSupported(IEnumerable<string> supportedMedia)
        {
            var mediaService = ServiceFactory.GetMediaService();

            return new Attribute(
                AttributeName.MediaSizeSupported,
                supportedMedia.Select(supportedMedium =>
                    {
                        // The null-conditional operator folds both cases into one null test: the
                        // medium is not found, or it is found with no dimensions.
                        var mediaDimension = mediaService.Find(supportedMedium)?.Dimensions;
                        if(mediaDimension == null)
                        {
                            return new CollectionValue();
                        }

                        return new CollectionValueBuilder
                        {
                            {AttributeName.XDimension, new IntegerValue(mediaDimension.X)},
                            {AttributeName.YDimension, new IntegerValue(mediaDimension.Y)}
                        };
                    }
                ).ToArray()
            );
        }
    }
}
