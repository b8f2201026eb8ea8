/*
 * Runs the submission workflow for one job and can be cancelled by token.
 */
using System.Threading.Tasks;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal;

internal interface IPrintJobSubmissionWorkflow
{
    Task StartWorkflowAsync(IJob job, System.Threading.CancellationToken cancellationToken);
}
