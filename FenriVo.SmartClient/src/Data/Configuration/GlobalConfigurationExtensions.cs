/*
 * Builds absolute URIs for the two local endpoints: the REST API over https on a host or IP
 * address the caller gives, and the IPP endpoint over http on the IPv4 loopback. Each URI takes
 * its port from the global configuration.
 */
using System;
using System.Net;
using FenriVo.SmartClient.Data.Configuration.Abstraction;

namespace FenriVo.SmartClient.Data.Configuration
{
    internal static class GlobalConfigurationExtensions
    {
        public static Uri GetRestApiUri(this IGlobalConfiguration globalConfiguration, string host, string subPath = null, string query = null)
        {
            // UriBuilder throws ArgumentOutOfRangeException when the cast port falls outside
            // -1..65535. A null subPath gives the root path.
            return new UriBuilder("https", host, (int) globalConfiguration.RestApiPort) { Path = subPath, Query = query }.Uri;
        }

        public static Uri GetRestApiUri(this IGlobalConfiguration globalConfiguration, IPAddress ipAddress, string subPath = null, string query = null)
        {
            return GetRestApiUri(globalConfiguration, ipAddress.ToString(), subPath, query);
        }

        public static Uri GetIppUri(this IGlobalConfiguration globalConfiguration, string subPath = null, string query = null)
        {
            return new UriBuilder("http", IPAddress.Loopback.ToString(), (int) globalConfiguration.IppPort) { Path = subPath, Query = query }.Uri;
        }
    }
}
