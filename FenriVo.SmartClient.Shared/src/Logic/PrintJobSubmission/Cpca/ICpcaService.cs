/*
 * Builds a Cpca envelope from job settings and an input stream and returns it as a TempFile.
 */
using System.IO;
using System.Threading.Tasks;
using FenriVo.Utility.IO;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;

public interface ICpcaService
{
    Task<TempFile> CreateCpcaEnvelopeAsync(ICpcaJobInformation jobInfo, Stream input);
}
