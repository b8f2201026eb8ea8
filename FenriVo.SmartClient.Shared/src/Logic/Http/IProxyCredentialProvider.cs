/*
 * Supplies credentials for a given proxy server URI.
 */
using System;
using System.Net;

namespace FenriVo.SmartClient.Shared.Logic.Http;

public interface IProxyCredentialProvider
{
    ICredentials GetCredentials(Uri proxyServerUri);
}
