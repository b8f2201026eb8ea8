/*
 * Job address as a distinct type over a Uri; Job.JobUri builds it.
 */
using System;
using FenriVo.Ipp;

namespace FenriVo.Ipp.Logic.Jobs
{
    public sealed class JobUri : StrongUri
    {
        public JobUri(Uri value)
            : base(value)
        {
        }
    }
}
