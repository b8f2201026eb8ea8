/*
 * Supplies proxy credentials from the macOS keychain by looking up an internet-password item whose
 * server matches the proxy host. Not found gives null, success gives a NetworkCredential built
 * from the item's account and data, and any other status is logged and thrown.
 */
using System;
using System.Net;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using NLog;
using Security;

namespace FenriVo.SmartClientMac.Logic.Implementation
{
	public class KeyRingProxyCredentialProvider : IProxyCredentialProvider
	{
		private readonly ILogger logger;

		public KeyRingProxyCredentialProvider(ILogger logger)
		{
			this.logger = logger;
		}

		public ICredentials GetCredentials(Uri proxyServerUri)
		{
			logger.Trace("Proxy credentials for '" + proxyServerUri.Host + "' requested");
			// Only the host is matched; the port and scheme of the proxy Uri play no part in the
			// lookup.
			var record = new SecRecord(SecKind.InternetPassword) {Server = proxyServerUri.Host};

			var keyChain = SecKeyChain.QueryAsRecord(record, out var secStatusCode);
			switch (secStatusCode) {
				case SecStatusCode.ItemNotFound:
					logger.Trace("No key ring item found for " + proxyServerUri.Host + ", supplying empty credentials");
					return null;

				case SecStatusCode.Success:
					logger.Trace("Key ring item successfully retrieved, supplying credentials");
					return new NetworkCredential(keyChain.Account, keyChain.ValueData.ToString());

				default:
					logger.Error($"Key Ring status on proxy credential retrieval was: '{secStatusCode}'");
					throw new Exception("Unable to read item for proxy credentials for " + proxyServerUri.Host);
			}
		}
	}
}
