/*
 * Asynchronously returns a web submission token for uploads.
 */
using FenriVo.Utility;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.WebSubmission;

public interface IWebSubmissionTokenService
{
    Task<IWebSubmissionToken> GetUploadTokenAsync();
}
