/*
 * Submits a job to an IIppPrinter. It has the same signature as the zero-trust submission service.
 */
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.IppJobSubmission;

public interface IIppJobSubmissionService
{
    Task SubmitAsync(IJob job, IIppPrinter printer, CancellationToken cancellationToken);
}
