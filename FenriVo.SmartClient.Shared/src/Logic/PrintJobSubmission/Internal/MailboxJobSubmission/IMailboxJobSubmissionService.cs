/*
 * Submits a job to an IPdfMailboxPrinter and can be cancelled by token.
 */
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.MailboxJobSubmission;

public interface IMailboxJobSubmissionService
{
    Task SubmitAsync(IJob job, IPdfMailboxPrinter printer, CancellationToken cancellationToken);
}
