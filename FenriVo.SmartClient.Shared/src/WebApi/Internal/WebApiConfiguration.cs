/*
 * Startup class for the web host: it wires up logging, MVC and, for the smart client only, a CORS
 * policy. It then returns a service provider that resolves from the Unity container first and
 * falls back to ASP.NET Core's own provider. Flags must enable exactly one of the two service
 * modes. Controllers are created by an activator that gives each controller context its own child
 * Unity container and disposes it when MVC releases the controller.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using NLog.Web;
using FenriVo.AspNetCore.Filters;
using FenriVo.AspNetCore.Formatters;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.PrinterMonitoring;
using FenriVo.Utility.System;
using Unity;

namespace FenriVo.SmartClient.Shared.WebApi.Internal
{
	internal sealed class WebApiConfiguration
	{
		private const string RegistrationCorsPolicyName = "Registration";

		private readonly IUnityContainer container;
		private readonly IFlagProvider flagProvider;

		public WebApiConfiguration(IUnityContainer container)
		{
			container.ThrowIfNull(nameof(container));

			this.container = container;
			this.flagProvider = this.container.Resolve<IFlagProvider>();
		}

		public IServiceProvider ConfigureServices(IServiceCollection services)
		{
			services.ThrowIfNull(nameof(services));

			// A temporary provider is built only to reach the logger factory and register NLog;
			// the scope and the services it created are disposed right afterwards.
			using (var scope = services.BuildServiceProvider().CreateScope())
			{
				// Configure NLog
				scope.ServiceProvider.GetService<ILoggerFactory>().AddProvider(new NLog.Extensions.Logging.NLogLoggerProvider());
			}

			// If both flags are on or both are off, control falls through to the exception, so
			// startup fails instead of serving a mixed or empty set of services.
			if (this.flagProvider.EnableSmartClientServices && !this.flagProvider.EnableIppServices)
			{
				this.ConfigureServicesForSmartClient(services);
			}
			else if (this.flagProvider.EnableIppServices && !this.flagProvider.EnableSmartClientServices)
			{
				this.ConfigureServicesForIppServer(services);
			}
			else
			{
				throw new InvalidOperationException("exactly one of the services must be enabled");
			}

			// Returning a provider here replaces the default one, so every service lookup goes
			// through the Unity container first.
			return new ServiceProvider(this.container, services);
		}

		private void ConfigureServicesForSmartClient(IServiceCollection services)
		{
			var uniflowOnlineServer = this.container.Resolve<IUniflowOnlineAuthenticatedServer>();

			// Add FrameworkServices and MVC services.
			services
				.AddSingleton<IControllerActivator>(new ControllerActivator(this.container))
				.AddFixContentTypeFilter()
				.AddCors(options =>
				{
					options.AddPolicy(RegistrationCorsPolicyName, policy =>
						policy
							.WithOrigins(uniflowOnlineServer.BaseUri.AbsoluteUri.TrimEnd('/'))
							.WithMethods(System.Net.Http.HttpMethod.Post.ToString()) // restrict methods to the minimum.
							.AllowAnyHeader()
							.AllowCredentials());
				})
				.AddLogging(loggingBuilder =>
				{
					loggingBuilder.AddNLogWeb();
				})
				.AddMvc(options =>
				{
					// UseMvc in Configure requires endpoint routing to be turned off.
					options.EnableEndpointRouting = false;
					options
						.AddXmlSerializerInputFormatter()
						.AddXmlSerializerCleanOutputFormatter(new System.Xml.XmlWriterSettings() { Indent = true });
				});
		}

		/// <summary>
		/// Same setup as the smart client mode, but without the CORS policy.
		/// </summary>
		private void ConfigureServicesForIppServer(IServiceCollection services)
		{
			services
				.AddSingleton<IControllerActivator>(new ControllerActivator(this.container))
				.AddFixContentTypeFilter()
				.AddLogging(loggingBuilder =>
				{
					loggingBuilder.AddNLogWeb();
				})
				.AddMvc(options =>
				{
					options.EnableEndpointRouting = false;
					options
						.AddXmlSerializerInputFormatter()
						.AddXmlSerializerCleanOutputFormatter(new System.Xml.XmlWriterSettings() { Indent = true });
				});
		}

		public void Configure(IApplicationBuilder application)
		{
			application.ThrowIfNull(nameof(application));

			application.UseMvc();
		}

		private sealed class ControllerActivator : IControllerActivator
		{
			private readonly IUnityContainer container;
			/// <summary>
			/// Keyed by controller context, so Release can find and dispose the child container
			/// created for the same request.
			/// </summary>
			private readonly ConcurrentDictionary<ControllerContext, IDisposable> disposables = new();

			public ControllerActivator(IUnityContainer container)
			{
				container.ThrowIfNull(nameof(container));

				this.container = container;
			}

			public object Create(ControllerContext context)
			{
				var serviceProvider = new ServiceProvider(this.container, context);

				// If the context already has an entry, Create has run twice for it; the new
				// provider is not stored and no controller is built.
				if (!this.disposables.TryAdd(context, serviceProvider))
				{
					throw new InvalidOperationException("Already created controller within this context.");
				}

				return ActivatorUtilities.CreateInstance(serviceProvider, context.ActionDescriptor.ControllerTypeInfo);
			}

			public void Release(ControllerContext context, object controller)
			{
				// Missing entries are ignored, so a second Release for the same context does
				// nothing.
				if (this.disposables.TryRemove(context, out var disposable))
				{
					disposable.Dispose();
				}
			}
		}

		private sealed class ServiceProvider : FenriVo.Utility.System.ManagedResource, IServiceProvider
		{
			private readonly bool isMainProvider;
			private readonly IUnityContainer container;
			private readonly IServiceProvider provider;

			public ServiceProvider(IUnityContainer container, IServiceCollection services)
			{
				container.ThrowIfNull(nameof(container));
				services.ThrowIfNull(nameof(services));

				this.isMainProvider = true;
				this.container = container;
				this.provider = services.BuildServiceProvider();
			}

			public ServiceProvider(IUnityContainer container, ControllerContext context)
			{
				container.ThrowIfNull(nameof(container));
				context.ThrowIfNull(nameof(context));

				this.isMainProvider = false;
				// Each request gets its own child container, which is disposed when the controller
				// is released; the parent container is left untouched.
				this.container = container.CreateChildContainer();
				// RequestServices belongs to ASP.NET Core, which disposes it itself, so
				// DisposeManaged disposes only the child container for this kind of provider.
				this.provider = context.HttpContext.RequestServices;
			}

			public object GetService(Type serviceType)
			{
				// Unity registrations win. Types that are not registered there, such as framework
				// services, come from the ASP.NET Core provider.
				return this.container.IsRegistered(serviceType)
					? this.container.Resolve(serviceType)
					: this.provider.GetService(serviceType);
			}

			protected override void DisposeManaged()
			{
				if (this.isMainProvider)
				{
					(this.provider as IDisposable)?.Dispose();
				}
				else
				{
					this.container.Dispose();
				}
			}
		}
	}
}
