/*
 * Registers shared infrastructure as instances in a Unity container: a real-clock time provider,
 * the given logging object and its logger. The container is returned so calls can be chained.
 */
using FenriVo.SmartClient.Shared.Infrastructure.Time;
using FenriVo.SmartClient.Shared.Infrastructure.Time.Internal;
using FenriVo.SmartClient.Shared.Infrastructure.Logging;
using NLog;

using Unity;

namespace FenriVo.SmartClient.Shared.Infrastructure;



public static class UnityContainerExtensions {

    public static IUnityContainer RegisterInfrastructure(this IUnityContainer container, ILogging logging) {
        return container
            .RegisterInstance<ITimeProvider>(new CurrentTimeProvider())
            .RegisterInstance<ILogging>(logging)
            .RegisterInstance<ILogger>(logging.Logger);
    }
}
