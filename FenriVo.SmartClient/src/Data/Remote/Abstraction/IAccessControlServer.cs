namespace FenriVo.SmartClient.Data.Remote.Abstraction
{
    using System.Net.Http.Formatting;
    using System.Threading;
    using System.Threading.Tasks;
    using JetBrains.Annotations;
    using FenriVo.SmartClient.Data.Remote.Model;

    /// <summary>
    /// Wrapper for UniFLOW Online access control server API
    /// </summary>
    [PublicAPI("Wrapper for UniFLOW Online access control server API")]
    public interface IAccessControlServer
    {
        /// <summary>
        /// Requests an access token from the server
        /// </summary>
        Task<AccessTokenResponse> RequestAccessTokenAsync(FormDataCollection parameters, CancellationToken cancellationToken);
    }
}
