/*
 * Returns the attributes of one job. After requiring a job id, it reads the requested-attributes
 * list and picks the first printer the printer service reports. It then looks the job up by id
 * through a job service built on the injected submission service, and answers not-found when there
 * is no such job. The job group is built by GetJobsRequestProcessor.MapToJobAttributeGroup, which
 * the Get-Jobs operation also uses, from the job, that printer and the requested names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Logic.Jobs;

using static FenriVo.Ipp.Codec.Attributes.AttributeGroupExtensions;

namespace FenriVo.Ipp.Logic.Processors
{
    public sealed class GetJobAttributesRequestProcessor :
        IRequestProcessor
    {
        private readonly ISubmissionService submissionService;

        /// <summary>
        /// Used when the request has no requested-attributes, so such a request is treated as
        /// asking for all attributes.
        /// </summary>
        private static IReadOnlyCollection<AttributeName> DefaultRequestedAttributes { get; } =
            new[]
            {
                AttributeNames.All
            };

        public List<AttributeName> SupportedAttributes { get; } =
            new List<AttributeName>
            {
                AttributeName.Charset,
                AttributeName.NaturalLanguage,
                AttributeName.PrinterUri,
                AttributeName.JobId,
                AttributeName.RequestingUserName,
                AttributeName.RequestedAttributes
            };

        public GetJobAttributesRequestProcessor(ISubmissionService submissionService)
        {
            this.submissionService = submissionService;
        }

        public Task<IppResponse> ProcessRequestAsync(
            IppRequest ippRequest
        )
        {
            ippRequest.ThrowIfNull(nameof(ippRequest));

            // A missing job id fails here with bad-request before any service or printer is
            // touched.
            if (ippRequest.OperationAttributes().JobId() is null)
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(
                        Codec.StatusCode.ClientErrorBadRequest,
                        ippRequest
                    )
                );
            }

            IReadOnlyCollection<AttributeName> requestedAttributes =
                ippRequest.OperationAttributes().RequestedAttributes();
            Printers.IPrinterService printerService = ServiceFactory.GetPrinterService();
            // First throws InvalidOperationException when there are no printers, so without a
            // printer every request that reaches this point fails.
            Printers.IPrinter printer = printerService.ReadAll().First();
            IJobService jobService = ServiceFactory.GetJobService(this.submissionService);

            int? jobId = ippRequest.OperationAttributes().JobId();

            if (!jobId.HasValue && !jobId.HasValue)
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(
                        Codec.StatusCode.ClientErrorBadRequest,
                        ippRequest
                    )
                );
            }

            IJob job = jobService.ReadById(new JobId(jobId.Value));

            if (job is null)
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(
                        Codec.StatusCode.ClientErrorNotFound,
                        ippRequest
                    )
                );
            }

            // Unlike Create-Job, this operation computes the unsupported group only to report it
            // in the response; unsupported attributes never cause a rejection here.
            var ippResponse = new IppResponse(
                Codec.StatusCode.SuccessfulOk,
                ippRequest.RequestId
            )
            {
                AttributeGroups =
                {
                    this.GetOperationAttributes(ippRequest),
                    this.GetUnsupportedAttributes(ippRequest)
                }
            };

            // Groups go out in this order: operation, unsupported, then the job group.
            ippResponse.AttributeGroups.Add(
                GetJobsRequestProcessor.MapToJobAttributeGroup(
                    job,
                    printer,
                    requestedAttributes ?? DefaultRequestedAttributes
                )
            );

            return Task.FromResult(ippResponse);
        }
    }
}
