/*
 * Zero-trust submission to an IIppPrinter, with the same signature as the IPP submission service.
 */
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.ZeroTrustJobSubmission;

public interface IZeroTrustJobSubmissionService
{
    Task SubmitAsync(IJob job, IIppPrinter printer, CancellationToken cancellationToken);
}
