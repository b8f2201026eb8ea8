/*
 * Validates a Print-Job request without creating or submitting a job. Checks run in order:
 * unsupported attributes (only failing under fidelity), then document format against the resolved
 * printer, then compression; the first failure returns an error response holding only the
 * operation group. The method never awaits, so each result is wrapped in an already completed
 * task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Logic.Jobs;

namespace FenriVo.Ipp.Logic.Processors
{
    /// <summary>
    /// Runs Print-Job's checks without creating a job, returning only the operation and unsupported
    /// groups.
    /// </summary>
    public sealed class ValidateJobRequestProcessor : IRequestProcessor
    {
        /// <summary>
        /// The attributes that Print-Job supports; any other fails validation when fidelity is
        /// requested.
        /// </summary>
        public List<AttributeName> SupportedAttributes { get; } = new PrintJobRequestProcessor(null).SupportedAttributes;

        /// <summary>
        /// Not async, so any exception from the helper calls below is thrown directly rather than
        /// stored in the returned task.
        /// </summary>
        public Task<IppResponse> ProcessRequestAsync(IppRequest ippRequest)
        {
            ippRequest.ThrowIfNull(nameof(ippRequest));

            // Computed once and reused; on success, the same group reports the unsupported
            // attribute names back to the client.
            var unsupportedAttributes = this.GetUnsupportedAttributes(ippRequest);
            if (unsupportedAttributes.Any() &&
                ippRequest.OperationAttributes().IppAttributeFidelity())
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(StatusCode.ClientErrorAttributesOrValuesNotSupported, ippRequest));
            }

            var printerService = ServiceFactory.GetPrinterService();
            // Same printer fallback as Print-Job; First throws when no printers are known.
            var printer = printerService.ReadByUri(this.GetPrinterUri(ippRequest)) ??
                printerService.ReadAll().First();

            // A request without document-format passes this check for any printer.
            if (ippRequest.OperationAttributes().DocumentFormat() is not null &&
                !printer.SupportedFormats.Contains(ippRequest.OperationAttributes().DocumentFormat()!))
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(StatusCode.ClientErrorDocumentFormatNotSupported, ippRequest));
            }

            if (ippRequest.OperationAttributes().Compression() != "none")
            {
                return Task.FromResult(
                    this.GetMinimalErrorResponse(StatusCode.ClientErrorCompressionNotSupported, ippRequest));
            }

            // Unlike Print-Job, no job group is added, because no job exists.
            var ippResponse = new IppResponse(StatusCode.SuccessfulOk, ippRequest.RequestId)
            {
                AttributeGroups =
                {
                    this.GetOperationAttributes(ippRequest),
                    unsupportedAttributes
                }
            };

            return Task.FromResult(ippResponse);
        }
    }
}
