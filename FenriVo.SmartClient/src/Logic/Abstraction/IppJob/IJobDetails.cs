/*
 * Identifies a job by its IPP-library JobId and a name.
 */
using FenriVo.Ipp.Logic.Jobs;

namespace FenriVo.SmartClient.Logic.Abstraction.IppJob
{
    public interface IJobDetails
    {
        JobId Id { get; }

        string Name { get; }
    }
}
