/*
 * Formats a job as its quoted name without the language part, followed by its id in parentheses,
 * e.g. "Report" (42).
 */
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission;

public static class IJobExtensions
{
    public static string ToHumanReadableIdentifier(this IJob job)
    {
        job.ThrowIfNull(nameof(job));
        return $"\"{job.JobName.Value.WithoutLanguage}\" ({job.Id.Value})";
    }
}
