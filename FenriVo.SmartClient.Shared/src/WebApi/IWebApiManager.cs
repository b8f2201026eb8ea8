using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.WebApi;

public interface IWebApiManager
{
    /// <summary>
    /// Starts hosting the Web API and binds the API endpoints url to the port number.
    /// </summary>
    /// <exception cref="Exception">If the hosting process failed.</exception>
    Task StartHostingAsync(CancellationToken cancellationToken);
}
