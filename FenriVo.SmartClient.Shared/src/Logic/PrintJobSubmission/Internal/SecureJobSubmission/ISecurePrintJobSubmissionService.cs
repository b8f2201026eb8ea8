/*
 * Secure submission takes no printer. The public print variant also needs a
 * PublicPrintJobUserIdentifier.
 */
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;

public interface ISecurePrintJobSubmissionService
{
    Task SubmitAsync(IJob job, CancellationToken cancellationToken);
    Task SubmitPublicPrintJobAsync(IJob job, PublicPrintJobUserIdentifier userIdentifier, CancellationToken cancellationToken);
}
