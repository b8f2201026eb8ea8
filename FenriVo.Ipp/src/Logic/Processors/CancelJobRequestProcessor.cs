/*
 * Cancels a job for the user who submitted it. It reads the job id from the operation attributes
 * and looks the job up through a job service built around the injected submission service. It
 * answers with a minimal error response when the id is missing, the job is unknown, the requesting
 * user differs, or the job has already finished. The job is removed only when every check passes,
 * and a success response carrying the operation attributes is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Logic.Jobs;

using static FenriVo.Ipp.Codec.Attributes.AttributeGroupExtensions;
using static FenriVo.Ipp.Codec.IppRequestExtensions;

using StatusCode = FenriVo.Ipp.Codec.StatusCode;

namespace FenriVo.Ipp.Logic.Processors
{
    public sealed class CancelJobRequestProcessor :
        IRequestProcessor
    {
        private readonly ISubmissionService submissionService;

        public List<AttributeName> SupportedAttributes { get; } = new List<AttributeName>();

        public CancelJobRequestProcessor(ISubmissionService submissionService)
        {
            this.submissionService = submissionService;
        }

        /// <summary>
        /// Runs synchronously and wraps each outcome in a completed task. The checks run in a fixed
        /// order, so a request with no job id gets bad-request before any lookup happens.
        /// </summary>
        public Task<IppResponse> ProcessRequestAsync(
            IppRequest ippRequest
        )
        {
            ippRequest.ThrowIfNull(nameof(ippRequest));

            IJobService jobService = ServiceFactory.GetJobService(this.submissionService);
            int? jobId = ippRequest.OperationAttributes().JobId();

            if (jobId is null)
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(
                        StatusCode.ClientErrorBadRequest,
                        ippRequest
                    )
                );
            }

            IJob job = jobService.ReadById(new JobId(jobId.Value));

            if (job is null)
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(
                        StatusCode.ClientErrorNotFound,
                        ippRequest
                    )
                );
            }

            Codec.Attributes.Values.NameWithLanguageValue requestingUserName =
                ippRequest.OperationAttributes().RequestingUserName();

            // The ownership check ignores case, so "Alice" and "alice" match. A request with no
            // requesting-user-name compares the stored name against null and is refused as not
            // authorized.
            if (!string.Equals(
                job.RequestingUser.Value.ToString(),
                requestingUserName?.Value.ToString(),
                StringComparison.OrdinalIgnoreCase
            ))
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(
                        StatusCode.ClientErrorNotAuthorized,
                        ippRequest
                    )
                );
            }

            // A job in a terminal state cannot be cancelled again, so completed, canceled and
            // aborted jobs get not-possible instead of a second removal.
            if (job.State == Codec.Attributes.Types.JobState.Completed
                || job.State == Codec.Attributes.Types.JobState.Canceled
                || job.State == Codec.Attributes.Types.JobState.Aborted)
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(
                        StatusCode.ClientErrorNotPossible,
                        ippRequest
                    )
                );
            }

            // Reached only after the id, existence, ownership and state checks have all passed.
            job.Remove();

            var ippResponse = new IppResponse(
                StatusCode.SuccessfulOk,
                ippRequest.RequestId
            )
            {
                AttributeGroups =
                {
                    this.GetOperationAttributes(ippRequest)
                }
            };

            return Task.FromResult(ippResponse);
        }
    }
}
