/*
 * Declares an asynchronous operation that accepts one job for submission and returns a task for
 * callers to await.
 */
using FenriVo.Ipp.Logic.Jobs;
using System.Threading.Tasks;

namespace FenriVo.Ipp.Logic
{
    public interface ISubmissionService
    {
        Task SubmitAsync(IJob job);
    }
}
