using FenriVo.SmartClient.WebApi.Abstraction;
using FenriVo.SmartClient.WebApi.Implementation;
using Unity;

namespace FenriVo.SmartClient.WebApi
{
    /// <summary>
    /// Provides extension methods for registering Web API services in a Unity container.
    /// </summary>
    public static class UnityContainerExtensions
    {
        /// <summary>
        /// Registers the <see cref="IWebApiManager"/> service with its Smart Client API implementation
        /// in the specified Unity container.
        /// </summary>
        /// <param name="container">The Unity container in which to register the Web API services.</param>
        /// <returns>The same Unity container instance, enabling a fluent configuration style.</returns>
        /// <remarks>
        /// The <see cref="IWebApiManager"/> implementation is registered with a <strong>per-container</strong>
        /// lifetime, ensuring a single shared instance is created once for the container and reused throughout its lifetime.
        /// </remarks>
        public static IUnityContainer RegisterWebApi(this IUnityContainer container)
        {
            // PerContainer keeps one shared WebApiManager for this container, so every resolve of
            // IWebApiManager returns the same instance. Calling this again on the same container
            // replaces the earlier IWebApiManager mapping.
            return container.RegisterType<IWebApiManager, WebApiManager>(TypeLifetime.PerContainer);
        }
    }
}
