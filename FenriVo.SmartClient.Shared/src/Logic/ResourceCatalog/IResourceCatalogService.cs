using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.ResourceCatalog;

/// <summary>
///     Provides a resource catalog depending on the setting in the appsettings.json, which indicates whether a file
///     should be loaded or the resource catalog should be received from the peer.
/// </summary>
public interface IResourceCatalogService
{
    /// <summary>
    /// Whether the catalog comes from a file or from the peer depends on the application settings.
    /// </summary>
    Task<IResourceCatalog> FindResourceCatalogAsync(CancellationToken cancellationToken);
}
