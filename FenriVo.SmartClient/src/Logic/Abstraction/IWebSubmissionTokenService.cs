/*
 * Asynchronously produces an upload IWebSubmissionToken; the returned token is IDisposable.
 */
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    public interface IWebSubmissionTokenService
    {
        Task<IWebSubmissionToken> GetUploadTokenAsync();
    }
}
