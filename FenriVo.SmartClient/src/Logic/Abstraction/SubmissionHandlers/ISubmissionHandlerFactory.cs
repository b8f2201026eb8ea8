/*
 * Returns an ISubmissionHandler for a supplied CancellationToken.
 */
using System.Threading;

namespace FenriVo.SmartClient.Logic.Abstraction.SubmissionHandlers
{
    public interface ISubmissionHandlerFactory
    {
        ISubmissionHandler Get(CancellationToken cancellationToken);
    }
}
