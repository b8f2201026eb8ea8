using FenriVo.SmartClient.Shared.WebApi.Internal;
using Unity;

// ReSharper disable once CheckNamespace
namespace FenriVo.SmartClient.Shared.WebApi
{
    /// <summary>
    /// Extensions to IUnityContainer
    /// </summary>
    public static class UnityContainerExtensions {
        /// <summary>
        /// Registers a <seealso cref="IWebApiManager"/> as a single instance per container.
        /// </summary>
        /// <returns>The updated container.</returns>
        public static IUnityContainer RegisterWebApi(this IUnityContainer container) {
            // PerContainer keeps one WebApiManager per container, so every resolve of
            // IWebApiManager from that container returns the same shared instance.
            return container.RegisterType<IWebApiManager, WebApiManager>(TypeLifetime.PerContainer);
        }
    }
}
