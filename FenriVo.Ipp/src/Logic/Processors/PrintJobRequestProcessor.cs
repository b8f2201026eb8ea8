/*
 * Handles a Print-Job request end to end: it rejects the request early for unsupported attributes
 * (only when fidelity is demanded), an unsupported document format or any compression other than
 * "none", then creates a job, attaches the single document and submits it before replying. The
 * printer is resolved from the request's printer-uri, falling back to the first known printer, and
 * its SupportedFormats drive the format check. The RequestProcessorExtensions helpers are shared
 * by every IRequestProcessor, and all of them read charset and natural language from the request's
 * operation group, so a request missing either cannot get even an error response.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.Ipp.Logic.Printers;

namespace FenriVo.Ipp.Logic.Processors
{
    public sealed class PrintJobRequestProcessor : IRequestProcessor
    {
        private readonly ISubmissionService submissionService;

        /// <summary>
        /// Names the attributes this processor accepts; any other attribute, unless it is also in
        /// AttributeNames.SupportedAttributeGroups, is echoed back as unsupported.
        /// </summary>
        public List<AttributeName> SupportedAttributes { get; } = new List<AttributeName>
        {
            AttributeName.Charset,
            AttributeName.NaturalLanguage,
            AttributeName.PrinterUri,
            AttributeName.RequestingUserName,
            AttributeName.JobName,
            AttributeName.IppAttributeFidelity,
            AttributeName.Finishings,
            AttributeName.Copies,
            AttributeName.OrientationRequested,
            AttributeName.MediaSource,
            AttributeName.Sides,
            AttributeName.DocumentFormat,
            AttributeName.Compression,
            AttributeName.PrintColorMode,
            AttributeName.PrintScaling,
            AttributeName.PrintQuality
        };

        public PrintJobRequestProcessor(ISubmissionService submissionService)
        {
            this.submissionService = submissionService;
        }

        public async Task<IppResponse> ProcessRequestAsync(IppRequest ippRequest)
        {
            ippRequest.ThrowIfNull(nameof(ippRequest));

            var unsupportedAttributes = this.GetUnsupportedAttributes(ippRequest);
            // With fidelity off, unsupported attributes do not stop the job; they are only
            // reported in the success response.
            if (unsupportedAttributes.Any() &&
                ippRequest.OperationAttributes().IppAttributeFidelity())
            {
                return this.GetMinimalErrorResponse(StatusCode.ClientErrorAttributesOrValuesNotSupported, ippRequest);
            }

            var printerService = ServiceFactory.GetPrinterService();
            // GetPrinterUri throws IppSubmissionException when printer-uri is absent; an unknown
            // URI falls back to the first printer, and First throws InvalidOperationException if
            // no printers exist.
            var printer = printerService.ReadByUri(this.GetPrinterUri(ippRequest)) ??
                printerService.ReadAll().First();

            // The format is checked only when the request names one; an absent document-format
            // passes.
            if (ippRequest.OperationAttributes().DocumentFormat() is not null &&
                !printer.SupportedFormats.Contains(ippRequest.OperationAttributes().DocumentFormat()!))
            {
                return this.GetMinimalErrorResponse(StatusCode.ClientErrorDocumentFormatNotSupported, ippRequest);
            }

            // Only a compression value that compares equal to "none" gets past this check.
            if (ippRequest.OperationAttributes().Compression() != "none")
            {
                return this.GetMinimalErrorResponse(StatusCode.ClientErrorCompressionNotSupported, ippRequest);
            }

            var jobService = ServiceFactory.GetJobService(this.submissionService);
            // Copies default to 1 when the job group is missing or has no copies value; the media
            // source is taken from media-col, not from a separate attribute.
            var job = jobService.Create(
                ippRequest.OperationAttributes().Charset(),
                ippRequest.OperationAttributes().NaturalLanguage(),
                this.GetPrinterUri(ippRequest),
                ippRequest.OperationAttributes().RequestingUserName(),
                ippRequest.OperationAttributes().JobName(),
                ippRequest.OperationAttributes().IppAttributeFidelity(),
                ippRequest.JobAttributes()?.Finishings(),
                ippRequest.JobAttributes()?.Copies() ?? 1,
                ippRequest.JobAttributes()?.OrientationRequested(),
                ippRequest.JobAttributes()?.MediaCollection()?.Source,
                ippRequest.JobAttributes()?.Sides(),
                ippRequest.JobAttributes()?.PrintQuality(),
                ippRequest.JobAttributes()?.PrintColorMode(),
                ippRequest.JobAttributes()?.PrintScaling(),
                printer);
            // Print-Job carries exactly one document, so it is attached and the job is submitted
            // in the same request.
            job.AddDocument(ippRequest.OperationAttributes().DocumentName(), ippRequest.Document);
            await job.SubmitAsync();

            // The unsupported group is included even when empty; the job group reports id, URI,
            // current state and a fixed "none" state reason.
            var ippResponse = new IppResponse(StatusCode.SuccessfulOk, ippRequest.RequestId)
            {
                AttributeGroups =
                {
                    this.GetOperationAttributes(ippRequest),
                    unsupportedAttributes,
                    AttributeGroup.Job(
                        Attribute.JobId(job.Id.Value),
                        Attribute.JobUri(job.JobUri.Value),
                        Attribute.JobState(job.State),
                        Attribute.JobStateReasons("none"))
                }
            };

            return ippResponse;
        }
    }

    public static class RequestProcessorExtensions
    {
        /// <summary>
        /// Builds a reply holding only the operation group; because GetOperationAttributes needs
        /// charset and natural language, this itself throws IppSubmissionException when the request
        /// lacks either.
        /// </summary>
        public static IppResponse GetMinimalErrorResponse(
            this IRequestProcessor processor,
            StatusCode statusCode,
            IppRequest ippRequest) => new IppResponse(statusCode, ippRequest.RequestId)
            {
                AttributeGroups = { processor.GetOperationAttributes(ippRequest) }
            };

        /// <summary>
        /// Flattens every group of the request and keeps each attribute that neither the processor
        /// nor the group-level list supports, emptying its value; a name sent twice is reported
        /// twice.
        /// </summary>
        public static AttributeGroup GetUnsupportedAttributes(this IRequestProcessor processor, IppRequest ippRequest)
        {
            processor.ThrowIfNull(nameof(processor));
            ippRequest.ThrowIfNull(nameof(ippRequest));

            return AttributeGroup.Unsupported(
                ippRequest.AttributeGroups
                    .SelectMany(group => group)
                    .Where(attribute => !processor.SupportedAttributes.Contains(attribute.Name) &&
                        !AttributeNames.SupportedAttributeGroups.Contains(attribute.Name))
                    .Select(attribute => new Attribute(
                        attribute.Name, new UnsupportedValue(new ReadOnlyCollection<byte>(new List<byte>())))
                    ).ToArray());
        }

        /// <summary>
        /// Charset and natural language always come first and are taken from the request; extra
        /// attributes with those names are dropped, so passing charset plus job-id yields request
        /// charset, request language, job-id.
        /// </summary>
        public static AttributeGroup GetOperationAttributes(
            this IRequestProcessor processor,
            IppRequest ippRequest,
            params Attribute[] attributes)
        {
            var requestAttributes = new List<Attribute>
            {
                Attribute.Charset(processor.GetCharset(ippRequest)),
                Attribute.NaturalLanguage(processor.GetNaturalLanguage(ippRequest))
            };
            requestAttributes.AddRange(attributes.Where(attribute =>
                attribute.Name != AttributeName.Charset &&
                attribute.Name != AttributeName.NaturalLanguage));

            return AttributeGroup.Operation(requestAttributes.ToArray());
        }

        public static PrinterUri GetPrinterUri(this IRequestProcessor processor, IppRequest ippRequest)
        {
            processor.ThrowIfNull(nameof(processor));
            ippRequest.ThrowIfNull(nameof(ippRequest));

            var printerUri = ippRequest.OperationAttributes().PrinterUri();

            if (printerUri is null)
            {
                throw new IppSubmissionException("Printer Uri is null");
            }

            return new PrinterUri(printerUri);
        }

        public static CharsetValue GetCharset(this IRequestProcessor processor, IppRequest ippRequest)
        {
            processor.ThrowIfNull(nameof(processor));
            ippRequest.ThrowIfNull(nameof(ippRequest));

            return ippRequest.OperationAttributes().Charset() ??
                throw new IppSubmissionException("Charset is null");
        }

        public static NaturalLanguageValue GetNaturalLanguage(this IRequestProcessor processor, IppRequest ippRequest)
        {
            processor.ThrowIfNull(nameof(processor));
            ippRequest.ThrowIfNull(nameof(ippRequest));

            return ippRequest.OperationAttributes().NaturalLanguage() ??
                throw new IppSubmissionException("Natural Language is null");
        }
    }
}
