/*
 * Startup class for the web host. It configures exactly one of two modes, the smart-client REST
 * API or the IPP server, as chosen by flags. It also bridges ASP.NET dependency injection with a
 * Unity container. ConfigureServices returns a provider that asks Unity first and falls back to
 * the built ASP.NET provider. Controllers are created by a custom activator that gives each
 * request its own child Unity container, which is disposed when MVC releases the controller.
 * Configure then adds NLog web integration and MVC routing.
 */
namespace FenriVo.SmartClient.WebApi.Implementation
{
    using System;
    using System.Collections.Concurrent;
    using System.Net.Http;
    using System.Xml;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Cors.Infrastructure;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Controllers;
    using Microsoft.Extensions.DependencyInjection;
    using NLog.Extensions.Logging;
    using NLog.Web;
    using FenriVo.AspNetCore.Filters;
    using FenriVo.AspNetCore.Formatters;
    using FenriVo.SmartClient.Data.Configuration.Abstraction;
    using FenriVo.SmartClient.Data.Remote.Abstraction;
    using FenriVo.Utility.Contracts;
    using FenriVo.Utility.System;
    using Unity;

    /// <summary>
    /// Provides configuration information for the application.
    /// </summary>
    internal sealed class WebApiConfiguration
    {
        /// <summary>
        /// CORS policy name indicating that connection may originate from <see cref="IUniflowOnlineAuthenticatedServer"/> address.
        /// </summary>
        public const string RegistrationCorsPolicyName = "Registration";

        /// <summary>
        /// The container used to resolve dependencies.
        /// </summary>
        private readonly IUnityContainer container;

        /// <summary>
        /// Provides flags for configuration.
        /// </summary>
        private readonly IFlagProvider flagProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebApiConfiguration"/> class.
        /// </summary>
        /// <param name="container">Initialized container that provides dependency resolution.</param>
        public WebApiConfiguration(IUnityContainer container)
        {
            // The container is supplied by the web host's DI, where WebApiManager registers it.
            Contract.Requires<ArgumentNullException>(container != null);

            this.container = container;

            // Flags are resolved once here, so ConfigureServices uses the values present at
            // construction.
            this.flagProvider = this.container.Resolve<IFlagProvider>();
        }

        /// <summary>
        /// Configures services required by this web API.
        /// </summary>
        /// <param name="services">Container for services to configure.</param>
        /// <returns>Service provider to resolve services registered in this web API.</returns>
        public IServiceProvider ConfigureServices(IServiceCollection services)
        {
            Contract.Requires<ArgumentNullException>(services != null);

            // adding NLog to microsoft framework so loggers created with logger factory (also within DI containers) writes events as well.
            using (var serviceProvider = services.BuildServiceProvider().CreateScope())
            {
                // The temporary scope is disposed at once; only the NLog registration on the
                // logger factory is wanted from it.
                serviceProvider.ServiceProvider.GetService<Microsoft.Extensions.Logging.ILoggerFactory>().AddNLog();
            }

            // Smart client only selects the smart-client setup, IPP only selects the IPP setup,
            // and both on or both off throws.
            if (this.flagProvider.EnableSmartClientServices && this.flagProvider.EnableIppServices == false)
            {
                this.ConfigureServicesForSmartClient(services);
            }
            else if (this.flagProvider.EnableIppServices && this.flagProvider.EnableSmartClientServices == false)
            {
                this.ConfigureServicesForIppServer(services);
            }
            else
            {
                throw new InvalidOperationException("exactly one of the services must be enabled");
            }

            // This provider becomes the application's root provider: Unity registrations win, and
            // everything else comes from the built service collection.
            return new ServiceProvider(this.container, services);
        }

        private void ConfigureServicesForSmartClient(IServiceCollection services)
        {
            // Resolved once at configuration time, so the CORS origin stays fixed for the host's
            // lifetime.
            var uniflowOnlineServer = this.container.Resolve<IUniflowOnlineAuthenticatedServer>();

            services.AddSingleton<IControllerActivator>(new ControllerActivator(this.container))
                .AddFixContentTypeFilter()
                .AddCors(options =>
                {
                    options.AddPolicy(RegistrationCorsPolicyName, policy =>
                    {
                        policy
                            .WithOrigins(
                                uniflowOnlineServer.BaseUri.AbsoluteUri
                                    .TrimEnd('/'))
                            .WithMethods(HttpMethod.Post.ToString())
                            .AllowAnyHeader()
                            .AllowCredentials();
                    });
                })
                .AddMvc(options =>
                {
                    // Adds XML input formatting and indented XML output formatting to MVC.
                    options.AddXmlSerializerInputFormatter()
                        .AddXmlSerializerCleanOutputFormatter(new XmlWriterSettings { Indent = true });
                });
        }

        private void ConfigureServicesForIppServer(IServiceCollection services)
        {
            // Same activator and formatters as the smart-client mode, but with no CORS policy and
            // no lookup of the online server.
            services.AddSingleton<IControllerActivator>(new ControllerActivator(this.container))
                .AddFixContentTypeFilter()
                .AddMvc(options =>
                {
                    options.AddXmlSerializerInputFormatter()
                        .AddXmlSerializerCleanOutputFormatter(new XmlWriterSettings { Indent = true });
                });
        }

        /// <summary>
        /// Configures middleware for the application.
        /// </summary>
        /// <param name="application">The application builder that configures request pipeline.</param>
        public void Configure(IApplicationBuilder application)
        {
            Contract.Requires<ArgumentNullException>(application != null);

            // NLog web integration is added before MVC so it is in place when MVC handles
            // requests.
            application.AddNLogWeb();
            application.UseMvc();
        }

        /// <summary>
        /// Activator used by MVC framework to activate controllers.
        /// </summary>
        private sealed class ControllerActivator : IControllerActivator
        {
            /// <summary>
            /// Container to use.
            /// </summary>
            private readonly IUnityContainer container;

            /// <summary>
            /// Maps each controller context to its per-request provider, so Release can dispose the
            /// matching child container.
            /// </summary>
            private readonly ConcurrentDictionary<ControllerContext, IDisposable> disposables = new ConcurrentDictionary<ControllerContext, IDisposable>();

            /// <summary>
            /// Initializes a new instance of the <see cref="ControllerActivator"/> class.
            /// </summary>
            /// <param name="container">The container to use.</param>
            public ControllerActivator(IUnityContainer container)
            {
                Contract.Requires<ArgumentNullException>(container != null);

                this.container = container;
            }

            /// <inheritdoc/>
            public object Create(ControllerContext context)
            {
                // Builds a per-request provider backed by a child container and the request's own
                // services.
                var provider = new ServiceProvider(this.container, context);

                // TryAdd fails for a context that already has a controller, which rejects a second
                // Create for the same context.
                if (!this.disposables.TryAdd(context, provider))
                {
                    throw new InvalidOperationException("Already created controller within this context.");
                }

                // ActivatorUtilities picks the controller constructor and resolves its parameters
                // through the combined provider, Unity first. For example, IppController receives
                // IFlagProvider, ISubmissionService and ILoggerFactory this way.
                return ActivatorUtilities.CreateInstance(provider, context.ActionDescriptor.ControllerTypeInfo);
            }

            /// <inheritdoc/>
            public void Release(ControllerContext context, object controller)
            {
                // TryRemove makes the disposal happen at most once; an unknown context is ignored.
                if (this.disposables.TryRemove(context, out var disposable))
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Service provider used to resolve dependencies with MVC framework.
        /// </summary>
        private sealed class ServiceProvider : ManagedResource, IServiceProvider
        {
            /// <summary>
            /// Container to use.
            /// </summary>
            private readonly IUnityContainer container;

            /// <summary>
            /// Inner MVC provider.
            /// </summary>
            private readonly IServiceProvider provider;

            /// <summary>
            /// Decides what disposal releases. The main provider disposes the ASP.NET provider it
            /// built. A per-request provider disposes only its child container and leaves
            /// RequestServices, which ASP.NET owns, alone.
            /// </summary>
            private readonly bool isMainProvider;

            /// <summary>
            /// Initializes a new instance of the <see cref="ServiceProvider"/> class.
            /// </summary>
            /// <param name="container">The container to use.</param>
            /// <param name="services">The services to use.</param>
            public ServiceProvider(IUnityContainer container, IServiceCollection services)
            {
                Contract.Requires<ArgumentNullException>(container != null);
                Contract.Requires<ArgumentNullException>(services != null);

                this.isMainProvider = true;
                this.container = container;
                // Builds the ASP.NET provider from the fully configured collection, so it must run
                // after the mode-specific setup.
                this.provider = services.BuildServiceProvider();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ServiceProvider"/> class.
            /// </summary>
            /// <param name="container">The container to use.</param>
            /// <param name="context">The MVC controller context to use.</param>
            public ServiceProvider(IUnityContainer container, ControllerContext context)
            {
                Contract.Requires<ArgumentNullException>(container != null);
                Contract.Requires<ArgumentNullException>(context != null);

                this.isMainProvider = false;
                // A child container keeps per-request resolutions out of the parent, and disposing
                // the child leaves the parent intact.
                this.container = container.CreateChildContainer();
                this.provider = context.HttpContext.RequestServices;
            }

            /// <inheritdoc/>
            public object GetService(Type serviceType)
            {
                // Only types registered in Unity go to Unity; anything else, such as MVC
                // infrastructure services, is resolved by the ASP.NET provider.
                if (this.container.IsRegistered(serviceType))
                {
                    return this.container.Resolve(serviceType);
                }

                return this.provider.GetService(serviceType);
            }

            /// <summary>
            /// Called through ManagedResource on disposal; see isMainProvider for which resource
            /// each instance releases.
            /// </summary>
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
