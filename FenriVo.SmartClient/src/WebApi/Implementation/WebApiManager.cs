/*
 * Runs the Kestrel web host on a background task started by the constructor and stops it on
 * dispose. The host listens on both the smart-client REST URI and the IPP URI over HTTPS, using
 * the configured certificate and TLS versions. WebApiConfiguration is the startup class and
 * receives the Unity container registered here. The cancellation source links the host's Run call
 * with DisposeManaged, which cancels and then waits for the task to end.
 */
namespace FenriVo.SmartClient.WebApi.Implementation
{
    using System;
    using System.Net;
    using System.Security.Authentication;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.Extensions.DependencyInjection;
    using NLog;
    using FenriVo.SmartClient.Data.Configuration;
    using FenriVo.SmartClient.Data.Configuration.Abstraction;
    using FenriVo.SmartClient.Infrastructure.Utility;
    using FenriVo.Utility.Contracts;
    using FenriVo.Utility.System;
    using FenriVo.SmartClient.WebApi.Abstraction;
    using Unity;

    /// <summary>
    /// Provides REST service.
    /// </summary>
    public sealed class WebApiManager : ManagedResource, IWebApiManager
    {
        private readonly ILogger logger;
        /// <summary>
        /// Cancelled only in DisposeManaged; its token stops host.Run.
        /// </summary>
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private readonly Task webHostTask;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebApiManager"/> class.
        /// </summary>
        /// <param name="container">Initialized container that provides dependency resolution.</param>
        /// <param name="globalConfiguration">Provides information required to configure REST API.</param>
        /// <param name="logger">The logger that should log information emited by REST API.</param>
        public WebApiManager(IUnityContainer container, IGlobalConfiguration globalConfiguration, ILogger logger)
        {
            Contract.Requires<ArgumentNullException>(container != null);
            Contract.Requires<ArgumentNullException>(globalConfiguration != null);
            Contract.Requires<ArgumentNullException>(logger != null);

            this.logger = logger;

            this.logger.Debug("Starting REST API...");

            this.logger.Debug("REST API has TLS 1.0 enabled: " + (globalConfiguration.EnableTls10 ? "yes" : "no"));
            this.logger.Debug("REST API has TLS 1.1 enabled: " + (globalConfiguration.EnableTls11 ? "yes" : "no"));
            this.logger.Debug("REST API has TLS 1.2 enabled: " + (globalConfiguration.EnableTls12 ? "yes" : "no"));

            // The URIs are computed on the constructing thread, so errors here throw from the
            // constructor instead of being logged by the task.
            var smartClientInterface = globalConfiguration.GetRestApiUri(IPAddress.Any).AbsoluteUri;
            var ippInterface = globalConfiguration.GetIppUri().AbsoluteUri;
            // Task.Run lets the constructor return while the host runs. The success message below
            // is logged once the task is scheduled, not once the host is listening.
            this.webHostTask = Task.Run(() =>
            {
                try
                {
                    using (var host = new WebHostBuilder()
                        .ConfigureServices(services =>
                        {
                            // Registers the container instance so WebApiConfiguration's
                            // constructor can receive it.
                            services.AddSingleton(container);
                        })
                        .UseStartup<WebApiConfiguration>()
                        .UseKestrel(options =>
                        {
                            // Suppresses the Server response header.
                            options.AddServerHeader = false;
                            options.UseHttps(
                                globalConfiguration.Certificate,
                                EvaluateEnabledProtocols(globalConfiguration));
                        }).UseUrls(smartClientInterface, ippInterface).Build())
                    {
                        // Run blocks until the token is cancelled, after which the using block
                        // disposes the host.
                        host.Run(this.cancellation.Token);
                    }
                }
                catch (Exception e)
                {
                    // Startup and runtime errors are caught and logged, so the task completes
                    // normally and the wait in DisposeManaged does not throw for them.
                    this.logger.Fatal("REST API terminated abnormally: " + e.Message);
                    this.logger.Debug($"Details: {e}");
                }
            });

            this.logger.Debug("REST API started successfully.");
        }

        /// <inheritdoc/>
        protected override void DisposeManaged()
        {
            this.logger.Debug("Stopping REST API...");
            // Cancel must come before the wait; otherwise the wait would block on a host that is
            // still running.
            this.cancellation.Cancel();
            Task.WaitAll(this.webHostTask);
            this.logger.Debug("REST API stopped successfully.");
        }

        /// <summary>
        /// Combines the enabled versions into flags. For example, with TLS 1.0 off and TLS 1.1 and
        /// 1.2 on, the result is Tls11 | Tls12. With all three off, the result is None.
        /// </summary>
        private static SslProtocols EvaluateEnabledProtocols(IGlobalConfiguration globalConfiguration)
        {
            return
                (globalConfiguration.EnableTls10 ? SslProtocols.Tls : SslProtocols.None) |
                (globalConfiguration.EnableTls11 ? SslProtocols.Tls11 : SslProtocols.None) |
                (globalConfiguration.EnableTls12 ? SslProtocols.Tls12 : SslProtocols.None);
        }
    }
}
