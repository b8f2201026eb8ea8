/*
 * Attribute that lets MVC build an AuthorizationFilter on demand. The filter's peer manager and
 * peer authorization service come from the Unity container registered in the ASP.NET service
 * collection. Because IsReusable is false, MVC calls CreateInstance each time instead of caching
 * the filter.
 */
namespace FenriVo.SmartClient.WebApi.Implementation.Filters
{
    using System;
    using Microsoft.AspNetCore.Mvc.Filters;
    using Microsoft.Extensions.DependencyInjection;
    using FenriVo.SmartClient.Logic.Abstraction;
    using Unity;

    /// <summary>
    /// Factory of <see cref="AuthorizationFilter"/> instances.
    /// </summary>
    internal sealed class AuthorizationFilterFactory : Attribute, IFilterFactory
    {
        /// <inheritdoc/>
        public bool IsReusable => false;

        /// <inheritdoc/>
        public IFilterMetadata CreateInstance(IServiceProvider serviceProvider)
        {
            // GetRequiredService throws if no IUnityContainer is registered; WebApiManager
            // registers it as a singleton.
            var container = serviceProvider.GetRequiredService<IUnityContainer>();

            return new AuthorizationFilter(
                container.Resolve<IPeerManager>(),
                container.Resolve<IPeerAuthorizationService>());
        }
    }
}
