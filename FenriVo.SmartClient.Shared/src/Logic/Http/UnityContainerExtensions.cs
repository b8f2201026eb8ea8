/*
 * Registers the remote-server clients and the HTTP service in a Unity container for two run modes
 * only. For any other RunMode the container is returned untouched, and returning it allows fluent
 * chaining.
 */
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http.Internal;
using Unity;

namespace FenriVo.SmartClient.Shared.Logic.Http;

public static class UnityContainerExtensions
{
    public static IUnityContainer RegisterRemoteData(this IUnityContainer container, RunMode runMode)
    {
        if (runMode is RunMode.SmartClientForUniflowOnline or RunMode.SmartClientWithIppForUniflowOnline)
        {
            // PerContainer lifetime gives one instance per container, so every server here that
            // takes IHttpService shares the HttpService registered below. Unity builds instances
            // only when they are resolved, so registering it later is fine.
            container.RegisterType<IEmergencyModeStatusServer, EmergencyModeStatusServer>(TypeLifetime.PerContainer);
            container.RegisterType<IDeviceServer, DeviceServer>(TypeLifetime.PerContainer);
            container.RegisterType<IBlobStorageServer, BlobStorageServer>(TypeLifetime.PerContainer);
            container.RegisterType<IAccessControlServer, AccessControlServer>(TypeLifetime.PerContainer);
            container.RegisterType<IUniflowOnlineAuthenticatedServer, UniflowOnlineAuthenticatedServer>(TypeLifetime.PerContainer);
            container.RegisterType<IUniflowOnlineRegistrationServer, UniflowOnlineRegistrationServer>(TypeLifetime.PerContainer);
            container.RegisterType<IUniflowOnlineConnectionService, UniflowOnlineConnectionService>(TypeLifetime.PerContainer);
            container.RegisterType<IHttpService, HttpService>(TypeLifetime.PerContainer);
        }

        return container;
    }
}
