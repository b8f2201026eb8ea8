using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace FenriVo.SmartClient.Shared.Infrastructure.Utility;



/// <summary>
/// Provides extension methods to (indirectly) access information about network connection properties.
/// </summary>
public static class IPGlobalPropertiesExtensions {
    /// <summary>
    /// Resolves the local address used to reach a URI, going to the system proxy instead when one
    /// applies to the request.
    /// </summary>
    public static IPAddress? GetConnectionIPAddress(this IPGlobalProperties ipGlobalProperties, Uri requestUri, AddressFamily addressFamily = AddressFamily.InterNetwork) {
        // Mimic http request.
        IWebProxy? systemWebProxy = WebRequest.DefaultWebProxy;
        if (systemWebProxy is not null && !systemWebProxy.IsBypassed(requestUri)) {
            requestUri = systemWebProxy.GetProxy(requestUri);
        }

        return GetConnectionIPAddress(ipGlobalProperties, new DnsEndPoint(requestUri.Host, requestUri.Port), addressFamily);
    }

    public static IPAddress? GetConnectionIPAddress(this IPGlobalProperties ipGlobalProperties, DnsEndPoint requestEndPoint, AddressFamily addressFamily = AddressFamily.InterNetwork) {
        // This is a trick, as stated here: https://stackoverflow.com/a/2814002
        // Essentially, we "connect" to a known endpoint, but do not actually transfer data.
        // This is necessary to determine which interface the operating system chooses to transmit packets on.

        IPAddress? result = null;

        try {
            Socket socket = new Socket(addressFamily, SocketType.Dgram, ProtocolType.IP);
            // Connecting a UDP socket sends no packets; it only makes the OS pick a route, so the
            // port does not matter. Any failure yields null.
            socket.Connect(requestEndPoint.Host, 65535);
            result = ( (IPEndPoint) socket.LocalEndPoint! ).Address;
            socket.Disconnect(true);
        }
        catch (Exception) { /* ignore; result will remain null */ }

        return result;
    }
}
