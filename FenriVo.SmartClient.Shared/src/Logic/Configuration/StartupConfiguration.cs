/*
 * Installs a process-wide certificate validation callback that accepts a server certificate only
 * when the TLS handshake reported no policy errors.
 */
namespace FenriVo.SmartClient.Shared.Logic.Configuration;

using System.Net.Security;

public static class StartupConfiguration
{
    public static void ConfigureOnStartup()
    {
        // Configure certificate validation handler.
        System.Net.ServicePointManager.ServerCertificateValidationCallback +=
            (_, _, _, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
    }
}
