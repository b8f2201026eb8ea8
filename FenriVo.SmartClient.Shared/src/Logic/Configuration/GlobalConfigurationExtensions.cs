/*
 * Builds absolute URIs from configured ports: REST API addresses use https on any given host or
 * IP, while IPP addresses always use plain http on the IPv4 loopback address.
 */
namespace FenriVo.SmartClient.Shared.Logic.Configuration;

using System;
using System.Net;

internal static class GlobalConfigurationExtensions
{
    public static Uri GetRestApiUri(
        this IGlobalConfiguration globalConfiguration,
        string host,
        string subPath = null,
        string query = null)
    {
        // The port property is cast to int because UriBuilder takes an int port; the IPAddress
        // overload below forwards the address text here.
        UriBuilder uriBuilder = new("https", host, (int)globalConfiguration.RestApiPort)
        {
            Path = subPath,
            Query = query
        };
        return uriBuilder.Uri;
    }

    public static Uri GetRestApiUri(
        this IGlobalConfiguration globalConfiguration,
        IPAddress ipAddress,
        string subPath = null,
        string query = null)
        => globalConfiguration.GetRestApiUri(ipAddress.ToString(), subPath, query);

    public static Uri GetIppUri(
        this IGlobalConfiguration globalConfiguration,
        string subPath = null,
        string query = null)
    {
        UriBuilder uriBuilder = new("http", IPAddress.Loopback.ToString(), (int)globalConfiguration.IppPort)
        {
            Path = subPath,
            Query = query
        };
        return uriBuilder.Uri;
    }
}
