/*
 * The id and name of a job.
 */
using FenriVo.Ipp.Logic.Jobs;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;

public interface IJobDetails
{
    public JobId Id { get; }
    public string Name { get; }
}
