/*
 * Answers any request with a fixed status code as a minimal error response, echoing only charset
 * and natural language.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;

namespace FenriVo.Ipp.Logic.Processors
{
    public sealed class SimpleInvalidRequestProcessor : IRequestProcessor
    {
        private readonly StatusCode statusCode;

        public List<AttributeName> SupportedAttributes { get; } = new List<AttributeName>();

        public SimpleInvalidRequestProcessor(StatusCode statusCode)
        {
            statusCode.ThrowIfNull(nameof(statusCode));

            this.statusCode = statusCode;
        }

        public Task<IppResponse> ProcessRequestAsync(IppRequest ippRequest)
        {
            ippRequest.ThrowIfNull(nameof(ippRequest));

            // No asynchronous work is needed, so the reply is wrapped in a completed task.
            return Task.FromResult(this.GetMinimalErrorResponse(this.statusCode, ippRequest));
        }
    }
}
