/*
 * Attribute that builds an AuthorizationFilter from the peer registration and authorization
 * services in the Unity container, which must be registered in the request's service provider.
 */
using System;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using FenriVo.SmartClient.Shared.Logic.Peer;
using Unity;

namespace FenriVo.SmartClient.Shared.WebApi.Filters
{
	internal sealed class AuthorizationFilterFactory : Attribute, IFilterFactory
	{
		public AuthorizationFilterFactory()
		{
		}

		/// <summary>
		/// Not reusable, so MVC asks for a new filter instead of caching one.
		/// </summary>
		public bool IsReusable => false;

		public IFilterMetadata CreateInstance(IServiceProvider serviceProvider)
		{
			var container = serviceProvider.GetRequiredService<IUnityContainer>();
			return new AuthorizationFilter(container.Resolve<IPeerRegistrationService>(), container.Resolve<IPeerAuthorizationService>());
		}
	}
}
