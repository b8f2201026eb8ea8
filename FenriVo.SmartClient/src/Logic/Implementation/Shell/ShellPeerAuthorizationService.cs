/*
 * An IPeerAuthorizationService that declines every request: both properties and all five methods
 * throw NotSupportedException, so no token, user id or authorization response can be obtained
 * through it. Only construction and adding or removing HasAccessTokenChanged handlers succeed.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Shell
{
    using FenriVo.SmartClient.Data.Remote.Abstraction;
    using FenriVo.SmartClient.Logic.Abstraction;
    using FenriVo.SmartClient.Logic.Events;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class ShellPeerAuthorizationService :  IPeerAuthorizationService
    {
        public ShellPeerAuthorizationService()
        {
        }

        public string AuthorizationUrl => throw new NotSupportedException();

        public bool HasAccessToken => throw new NotSupportedException();

        public event EventHandler<IAccessTokenSource, EventArgs> HasAccessTokenChanged;

        public Task<string> GetAccessTokenAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task<Guid> GetUserIdAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task<Guid?> FindUserIdAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public void InvalidateAccessToken()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws instead of returning false, so a caller cannot mistake this service for one that
        /// rejected the response.
        /// </summary>
        public bool RetrievedAuthorizationResponse(string authorizationData)
        {
            throw new NotSupportedException();
        }
    }
}
