/*
 * Looks up proxy credentials in the macOS keychain as an internet-password item whose server is
 * the proxy host. A missing item gives null, so no credentials are sent. A found item becomes a
 * NetworkCredential from its account and value data. Any other keychain status is logged and
 * raised as an exception.
 */
using NLog;

namespace FenriVo.SmartClientMac.Logic.Http.Internal;

using System;
using System.Net;
using FenriVo.SmartClient.Shared.Logic.Http;
using Security;

internal sealed class KeyRingProxyCredentialProvider(ILogger logger) : IProxyCredentialProvider
{
  public ICredentials? GetCredentials(Uri proxyServerUri)
  {
    logger.Trace($"Proxy credentials for '{proxyServerUri.Host}' requested");
    // Only the host is matched; the proxy URI's port and scheme play no part in the query.
    SecRecord record = SecKeyChain.QueryAsRecord(new SecRecord(SecKind.InternetPassword)
    {
      Server = proxyServerUri.Host
    }, out SecStatusCode resultCode);
    switch (resultCode)
    {
      case SecStatusCode.ItemNotFound:
        logger.Trace($"No key ring item found for {proxyServerUri.Host}, supplying empty credentials");
        return null;
      case SecStatusCode.Success:
        logger.Trace("Key ring item successfully retrieved, supplying credentials");
#pragma warning disable CA1416
        return new NetworkCredential(record.Account, record.ValueData.ToString());
#pragma warning restore CA1416
      default:
        logger.Error($"Key Ring status on proxy credential retrieval was: '{resultCode}'");
        throw new Exception($"Unable to read item for proxy credentials for {proxyServerUri.Host}");
    }
  }
}
