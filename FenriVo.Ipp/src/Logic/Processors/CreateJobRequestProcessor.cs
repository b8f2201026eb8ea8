/*
 * Creates a print job from a request. It first collects the attributes that are not supported and
 * rejects the request when any exist and ipp-attribute-fidelity is set. Otherwise it passes the
 * operation and job attributes, with defaults, to the job service, together with the first printer
 * the printer service reports. The success response carries, in order, the operation attributes,
 * the unsupported-attributes group, and a job group with the new job's id, URI, state and state
 * reasons.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.Ipp.Logic.Printers;

using static FenriVo.Ipp.Codec.Attributes.AttributeGroupExtensions;
using static FenriVo.Ipp.Codec.IppRequestExtensions;

namespace FenriVo.Ipp.Logic.Processors
{
    public sealed class CreateJobRequestProcessor :
        IRequestProcessor
    {
        private readonly ISubmissionService submissionService;

        public System.Collections.Generic.List<AttributeName>
            SupportedAttributes { get; } =
            new System.Collections.Generic.List<AttributeName>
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
                AttributeName.PrintColorMode,
                AttributeName.PrintQuality,
                AttributeName.MediaCollection
            };

        public CreateJobRequestProcessor(ISubmissionService submissionService)
        {
            this.submissionService = submissionService;
        }

        public Task<IppResponse> ProcessRequestAsync(
            IppRequest ippRequest
        )
        {
            ippRequest.ThrowIfNull(nameof(ippRequest));

            AttributeGroup unsupportedAttributes =
                this.GetUnsupportedAttributes(ippRequest);

            // Fidelity decides the outcome. When it is true, any unsupported attribute fails the
            // whole request. When it is false, creation goes ahead and the unsupported attributes
            // are returned to the client as a separate group.
            if (unsupportedAttributes.Any()
                && ippRequest.OperationAttributes().IppAttributeFidelity()
            )
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(
                        StatusCode.ClientErrorAttributesOrValuesNotSupported,
                        ippRequest
                    )
                );
            }

            IPrinterService printerService = ServiceFactory.GetPrinterService();
            // First throws InvalidOperationException if the printer service reports no printers;
            // otherwise the job is always bound to the first printer.
            IPrinter printer = printerService.ReadAll().First();
            IJobService jobService = ServiceFactory.GetJobService(this.submissionService);

            // The job-attributes group is optional, so each value is read with the
            // null-conditional operator and passed as null when the group is missing. Copies falls
            // back to 1 in that case or when no copies value is given. The media source comes from
            // the source member of the media collection, not from a separate attribute.
            IJob job = jobService.Create(
                ippRequest.OperationAttributes().Charset(),
                ippRequest.OperationAttributes().NaturalLanguage(),
                this.GetPrinterUri(ippRequest),
                ippRequest.OperationAttributes().RequestingUserName(),
                ippRequest.OperationAttributes().JobName(),
                ippRequest.OperationAttributes().IppAttributeFidelity(),
                ippRequest.JobAttributes()?.Finishings(),
                ippRequest.JobAttributes()?.Copies() ?? 1,
                ippRequest.JobAttributes()
                    ?.OrientationRequested(),
                ippRequest.JobAttributes()
                    ?.MediaCollection()
                    ?.Source,
                ippRequest.JobAttributes()?.Sides(),
                ippRequest.JobAttributes()?.PrintQuality(),
                ippRequest.JobAttributes()?.PrintColorMode(),
                ippRequest.JobAttributes()?.PrintScaling(),
                printer
            );

            var ippResponse = new IppResponse(
                StatusCode.SuccessfulOk,
                ippRequest.RequestId
            );
            ippResponse.AttributeGroups.Add(
                this.GetOperationAttributes(ippRequest)
            );
            // Added even when empty, so the response always places the unsupported group between
            // the operation group and the job group.
            ippResponse.AttributeGroups.Add(unsupportedAttributes);
            ippResponse.AttributeGroups.Add(
                AttributeGroup.Job(
                    Codec.Attributes.Attribute.JobId(job.Id.Value),
                    Codec.Attributes.Attribute.JobUri(job.JobUri.Value),
                    Codec.Attributes.Attribute.JobState(job.State),
                    Codec.Attributes.Attribute.JobStateReasons(job.StateReasons)
                )
            );

            return Task.FromResult(ippResponse);
        }
    }
}
