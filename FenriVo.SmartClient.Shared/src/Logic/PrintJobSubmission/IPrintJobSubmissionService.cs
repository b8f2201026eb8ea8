/*
 * A submission service that adds StartQueueAsync, a cancellable start for its queue.
 */
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission;

public interface IPrintJobSubmissionService : ISubmissionService
{
    Task StartQueueAsync(CancellationToken cancellationToken);
}
