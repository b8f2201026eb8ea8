/*
 * Immutable pair of a job id and a display name, both fixed at construction.
 */
using FenriVo.Ipp.Logic.Jobs;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob.Internal;

public sealed class JobDetails : IJobDetails
{
    public JobDetails(JobId id, string name)
    {
        Id = id;
        Name = name;
    }

    public JobId Id
    {
        get;
    }

    public string Name
    {
        get;
    }
}
