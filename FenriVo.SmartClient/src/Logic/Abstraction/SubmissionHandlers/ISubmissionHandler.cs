/*
 * Asynchronously submits one IPP job; callers await the returned Task.
 */
using System.Threading.Tasks;
using FenriVo.Ipp.Logic.Jobs;

namespace FenriVo.SmartClient.Logic.Abstraction.SubmissionHandlers
{
    public interface ISubmissionHandler
    {
        Task SubmitAsync(IJob job);
    }
}
