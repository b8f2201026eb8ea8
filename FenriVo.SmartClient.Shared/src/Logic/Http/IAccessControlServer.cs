/*
 * Requests an access token by sending form parameters, returns the parsed AccessTokenResponse, and
 * can be cancelled by token.
 */
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

namespace FenriVo.SmartClient.Shared.Logic.Http;

public interface IAccessControlServer
{
    Task<AccessTokenResponse> RequestAccessTokenAsync(FormDataCollection parameters,
        CancellationToken cancellationToken);
}
