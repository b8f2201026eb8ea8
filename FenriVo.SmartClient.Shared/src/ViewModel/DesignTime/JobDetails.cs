/*
 * Empty job details for design time: the name is an empty string and the Id is null.
 */
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;

namespace FenriVo.SmartClient.Shared.ViewModel.DesignTime;

public sealed class JobDetails : IJobDetails
{
    public JobId Id => null!;
    public string Name => string.Empty;
}
