/*
 * Chooses the processor for an incoming request after validating it in a fixed order. Charset and
 * natural language must be present, the charset must be UTF-8, the version must be supported, the
 * operation must be in the supported list, and the request id must be positive. Every failed check
 * except the first returns a SimpleInvalidRequestProcessor carrying the matching status code, so
 * the error goes through the same processing path as real operations. A missing charset or
 * language instead escapes as a BadIppRequestException holding a ready bad-request response.
 */
using System;
using System.Linq;

using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Codec.Codec;
using FenriVo.Ipp.Logic.Processors;

namespace FenriVo.Ipp.Logic
{
    using FenriVo.Ipp.Codec;
    using FenriVo.Ipp.Codec.Attributes;

    using static FenriVo.Ipp.Codec.Attributes.AttributeGroupExtensions;
    using static FenriVo.Ipp.Codec.IppRequestExtensions;

    public static class RequestProcessorFactory
    {
        /// <summary>
        /// GetProcessor checks this list before dispatch, so through GetProcessor, GetProcessorById
        /// only ever receives ids from this list.
        /// </summary>
        public static readonly OperationId[] SupportedOperations =
        {
            OperationId.CancelJob,
            OperationId.CreateJob,
            OperationId.GetJobAttributes,
            OperationId.GetJobs,
            OperationId.GetPrinterAttributes,
            OperationId.PrintJob,
            OperationId.SendDocument,
            OperationId.ValidateJob
        };

        /// <summary>
        /// Captured once, in UTC, when the class is first initialised.
        /// </summary>
        public static DateTime StartupTime { get; } = DateTime.UtcNow;

        public static IRequestProcessor GetProcessor(
            IppRequest request,
            ISubmissionService submissionService
        )
        {
            request.ThrowIfNull(nameof(request));

            try
            {
                // Because of the null-conditional chains, a missing operation group counts as a
                // missing charset and language.
                if (request
                    .OperationAttributes()
                    ?.Charset()
                    ?.Value is null
                    || request
                        .OperationAttributes()
                        ?.NaturalLanguage() is null
                )
                {
                    // Thrown rather than returned so that the catch below can build the error
                    // response itself.
                    throw new IppSubmissionException("Charset or NaturalLanguage must be sent.");
                }

                if (request
                        .OperationAttributes()
                        ?.Charset()
                        ?.Value != CharsetValue.Utf8
                        .Value
                )
                {
                    return new SimpleInvalidRequestProcessor(StatusCode
                        .ClientErrorCharsetNotSupported);
                }

                VersionNumber version = VersionNumber.Default;

                // Since && binds tighter than ||, the last clause tests for the same major with a
                // higher minor. For example, if the default were 2.0, requests at 0.9, 3.0 and 2.1
                // are rejected, while 1.9 and 2.0 pass.
                if (request.VersionNumber.Major < 1
                    || request.VersionNumber.Major > version.Major
                    || request.VersionNumber.Major == version
                        .Major
                        && request.VersionNumber.Minor > version.Minor
                )
                {
                    return new SimpleInvalidRequestProcessor(StatusCode
                        .ServerErrorVersionNotSupported);
                }

                if (!SupportedOperations.Contains(request.OperationId))
                {
                    return new SimpleInvalidRequestProcessor(StatusCode
                        .ServerErrorOperationNotSupported);
                }

                if (request.RequestId.Value <= 0)
                {
                    return new SimpleInvalidRequestProcessor(StatusCode.ClientErrorBadRequest);
                }

                return GetProcessorById(request.OperationId, submissionService);
            }
            catch (IppSubmissionException)
            {
                // The error response reuses the request's id but sets its own UTF-8 charset and
                // "en" language, because the request's values may be absent.
                var errorResponse =
                    new IppResponse(
                        StatusCode.ClientErrorBadRequest,
                        request.RequestId
                    );
                errorResponse.AttributeGroups.Add(AttributeGroup.Create(
                    AttributeGroupTag
                        .OperationAttributes,
                    Codec.Attributes.Attribute.Charset(CharsetValue.Utf8),
                    Codec.Attributes.Attribute.NaturalLanguage("en")
                ));
                throw new BadIppRequestException(errorResponse);
            }
        }

        internal static IRequestProcessor GetProcessorById(
            OperationId operationId,
            ISubmissionService submissionService
        )
        {
            if (operationId == Codec.OperationId.CancelJob)
            {
                return new CancelJobRequestProcessor(submissionService);
            }

            if (operationId == Codec.OperationId.CreateJob)
            {
                return new CreateJobRequestProcessor(submissionService);
            }

            if (operationId == Codec.OperationId.GetJobAttributes)
            {
                return new GetJobAttributesRequestProcessor(submissionService);
            }

            if (operationId == Codec.OperationId.GetJobs)
            {
                return new GetJobsRequestProcessor(submissionService);
            }

            if (operationId == Codec.OperationId.GetPrinterAttributes)
            {
                return new GetPrinterAttributesRequestProcessor(submissionService);
            }

            if (operationId == Codec.OperationId.PrintJob)
            {
                return new PrintJobRequestProcessor(submissionService);
            }

            if (operationId == Codec.OperationId.SendDocument)
            {
                return new SendDocumentRequestProcessor(submissionService);
            }

            if (operationId == Codec.OperationId.ValidateJob)
            {
                return new ValidateJobRequestProcessor();
            }

            // Reached only for ids not covered by the branches above, which the supported-list
            // check in GetProcessor rules out for its callers.
            throw new NotSupportedException(
                $"{operationId} not supported in {nameof(GetProcessorById)}"
            );
        }
    }
}
