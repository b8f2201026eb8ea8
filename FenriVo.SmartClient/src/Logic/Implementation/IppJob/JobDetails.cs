/*
 * Holds a job's id and name exactly as given to the constructor, without checks, behind
 * IJobDetails.
 */
namespace FenriVo.SmartClient.Logic.Implementation.IppJob
{
    using FenriVo.Ipp.Logic.Jobs;
    using FenriVo.SmartClient.Logic.Abstraction.IppJob;

    public sealed class JobDetails : IJobDetails
    {
        public JobDetails(JobId id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public JobId Id { get; }

        public string Name { get; }
    }
}
