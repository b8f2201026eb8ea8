/*
 * Builds a Kestrel web host and runs it until the cancellation token fires, using
 * WebApiConfiguration as its startup class and handing it the Unity container. IPP traffic is
 * served on a localhost-only port. The REST API is served on all interfaces over HTTPS, with TLS
 * versions taken from configuration. Errors are logged and never rethrown to the caller.
 */
using System;
using System.Net;
using System.Security.Authentication;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.Utility.System;
using Unity;

namespace FenriVo.SmartClient.Shared.WebApi.Internal
{
	public sealed class WebApiManager : IWebApiManager
	{
		private readonly IUnityContainer container;
		private readonly IGlobalConfiguration globalConfiguration;
		private readonly ILogger logger;

		public WebApiManager(IUnityContainer container, IGlobalConfiguration globalConfiguration, ILogger logger)
		{
			container.ThrowIfNull(nameof(container));
			globalConfiguration.ThrowIfNull(nameof(globalConfiguration));
			logger.ThrowIfNull(nameof(logger));

			this.container = container;
			this.globalConfiguration = globalConfiguration;
			this.logger = logger;
		}

		public async Task StartHostingAsync(CancellationToken cancellationToken)
		{
			this.logger.Debug("Starting REST API...");

			try
			{
				var restApiUrl = this.globalConfiguration.GetRestApiUri(IPAddress.Any).AbsoluteUri;
				var ippUrl = this.globalConfiguration.GetIppUri(null).AbsoluteUri;

				var webHost = new WebHostBuilder()
					.ConfigureServices(services =>
					{
						services.Configure<Microsoft.AspNetCore.Server.Kestrel.Core.KestrelServerOptions>(options =>
						{
							// Kestrel rejects synchronous reads and writes on request and response
							// bodies by default; this setting allows them.
							options.AllowSynchronousIO = true;
							// Setting the limit to null removes the request body size limit, so
							// bodies of any length are accepted.
							options.Limits.MaxRequestBodySize = null;
						});

						// Registered so that WebApiConfiguration and AuthorizationFilterFactory
						// can get the container from the service provider.
						services.AddSingleton(this.container);
					})
					.UseStartup<WebApiConfiguration>()
					.UseKestrel(options =>
					{
						options.AddServerHeader = false;
						// Plain HTTP, reachable only from this machine.
						options.ListenLocalhost(this.globalConfiguration.IppPort);
						// The REST API is served over HTTPS with the configured certificate and TLS versions.
						options.ListenAnyIP(this.globalConfiguration.RestApiPort, listen => listen.UseHttps(
							this.globalConfiguration.Certificate, https => https.SslProtocols = EvaluateEnabledProtocols(this.globalConfiguration)));
					})
					.UseUrls(restApiUrl, ippUrl)
					.Build();

				using (webHost)
				{
					// Runs until the token is cancelled or the host stops; the host is disposed
					// either way.
					await webHost.RunAsync(cancellationToken);
				}
			}
			catch (Exception e)
			{
				this.logger.Fatal("REST API terminated abnormally: " + e.Message);
				this.logger.Debug($"Details: {e}");
			}

			this.logger.Debug("REST API stopped successfully.");
		}

		private static SslProtocols EvaluateEnabledProtocols(IGlobalConfiguration globalConfiguration)
		{
			// Each enabled flag adds its protocol: enabling TLS 1.1 and 1.2 gives Tls11|Tls12.
			// With no flag enabled the result is None, which lets the operating system choose the
			// protocol.
			return
				(globalConfiguration.EnableTls10 ? SslProtocols.Tls : SslProtocols.None) |
				(globalConfiguration.EnableTls11 ? SslProtocols.Tls11 : SslProtocols.None) |
				(globalConfiguration.EnableTls12 ? SslProtocols.Tls12 : SslProtocols.None);
		}
	}
}
