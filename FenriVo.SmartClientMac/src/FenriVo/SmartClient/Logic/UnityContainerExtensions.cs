/*
 * Adds the Mac-specific logic services to a Unity container and returns it for chaining.
 */
using FenriVo.SmartClient.Data.Configuration;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Implementation;
using FenriVo.SmartClientMac.Data.Remote.Abstraction;
using FenriVo.SmartClientMac.Data.Remote.Implementation;
using FenriVo.SmartClientMac.Logic.Implementation;
using Unity;

namespace FenriVo.SmartClient.Logic
{
    internal static class UnityContainerExtensions
    {
        // ReSharper disable once InconsistentNaming
        public static IUnityContainer RegisterLogicForMac(this IUnityContainer container, RunMode runMode)
        {
            container.RegisterType<IProxyCredentialProvider, KeyRingProxyCredentialProvider>();
            // The keyring proxy credential provider is registered in every run mode, while the
            // CUPS connector, its request handler and the resource catalog service are registered
            // only in Combined and Client modes; RegisterType without a lifetime manager gives a
            // new instance per resolve.
            if (runMode == RunMode.Combined || runMode == RunMode.Client)
            {
                container.RegisterType<ICupsRequestHandler, CupsRequestHandler>().RegisterType<ICupsBackendConnector, CupsBackendConnector>().RegisterType<IResourceCatalogService, ResourceCatalogService>();
            }

            return container;
        }
    }
}
