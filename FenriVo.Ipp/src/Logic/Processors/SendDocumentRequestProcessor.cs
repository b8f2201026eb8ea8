/*
 * Handles Send-Document for a job that already exists, found by job-id: when the request carries
 * document data it validates format, compression and document count before attaching it, and when
 * last-document is set it submits the job. A request without data can therefore just close the
 * job. The reply carries an empty job group, unlike Print-Job.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Logic.Jobs;

namespace FenriVo.Ipp.Logic.Processors
{
    public sealed class SendDocumentRequestProcessor : IRequestProcessor
    {
        private readonly ISubmissionService submissionService;

        public List<AttributeName> SupportedAttributes { get; } = new List<AttributeName>
        {
            AttributeName.Charset,
            AttributeName.NaturalLanguage,
            AttributeName.PrinterUri,
            AttributeName.RequestingUserName,
            AttributeName.JobName,
            AttributeName.DocumentFormat,
            AttributeName.Compression,
            AttributeName.LastDocument,
            AttributeName.IppAttributeFidelity
        };

        public SendDocumentRequestProcessor(ISubmissionService submissionService)
        {
            submissionService.ThrowIfNull(nameof(submissionService));

            this.submissionService = submissionService;
        }

        public async Task<IppResponse> ProcessRequestAsync(IppRequest ippRequest)
        {
            ippRequest.ThrowIfNull(nameof(ippRequest));

            var jobService = ServiceFactory.GetJobService(this.submissionService);
            var jobIdValue = ippRequest.OperationAttributes().JobId();

            // A missing job-id throws IppSubmissionException instead of producing an IPP error
            // response.
            if (!jobIdValue.HasValue && !jobIdValue.HasValue)
            {
                throw new IppSubmissionException("Jod Id is null");
            }

            var job = jobService.ReadById(new JobId(jobIdValue.Value));

            if (job is null)
            {
                // An unknown job id is answered with not-found before the printer is looked up.
                return this.GetMinimalErrorResponse(StatusCode.ClientErrorNotFound, ippRequest);
            }

            var printerService = ServiceFactory.GetPrinterService();
            // The printer is resolved from this request's printer-uri, not from the job, with the
            // same fallback to the first printer.
            var printer = printerService.ReadByUri(this.GetPrinterUri(ippRequest)) ??
                printerService.ReadAll().First();

            // Validation and attaching run only when a document with data arrived; an empty
            // request skips straight to the last-document handling.
            if (ippRequest.Document is not null && ippRequest.Document.HasData)
            {
                if (ippRequest.OperationAttributes().DocumentFormat() is not null &&
                    !printer.SupportedFormats.Contains(ippRequest.OperationAttributes().DocumentFormat()!))
                {
                    return this.GetMinimalErrorResponse(StatusCode.ClientErrorDocumentFormatNotSupported, ippRequest);
                }

                if (ippRequest.OperationAttributes().Compression() != "none")
                {
                    return this.GetMinimalErrorResponse(StatusCode.ClientErrorCompressionNotSupported, ippRequest);
                }

                // A job that already holds a document rejects a second one, so this path allows at
                // most one document per job.
                if (job.HasDocument)
                {
                    return this.GetMinimalErrorResponse(StatusCode.ServerErrorMultipleDocumentsNotSupported, ippRequest);
                }

                // A non-final document is refused when the printer cannot take several documents.
                if (!ippRequest.OperationAttributes().LastDocument() && !printer.MultipleDocumentsSupported)
                {
                    return this.GetMinimalErrorResponse(StatusCode.ClientErrorBadRequest, ippRequest);
                }

                job.AddDocument(ippRequest.OperationAttributes().DocumentName(), ippRequest.Document);
            }

            // Submission happens only on the request marked last-document; otherwise the job stays
            // open, which is allowed only for printers supporting multiple documents.
            if (ippRequest.OperationAttributes().LastDocument())
            {
                await job.SubmitAsync();
            }
            else if (!printer.MultipleDocumentsSupported)
            {
                return this.GetMinimalErrorResponse(StatusCode.ClientErrorBadRequest, ippRequest);
            }

            var ippResponse = new IppResponse(StatusCode.SuccessfulOk, ippRequest.RequestId)
            {
                AttributeGroups =
                {
                    this.GetOperationAttributes(ippRequest),
                    this.GetUnsupportedAttributes(ippRequest),
                    AttributeGroup.Job()
                }
            };

            return ippResponse;
        }
    }
}
