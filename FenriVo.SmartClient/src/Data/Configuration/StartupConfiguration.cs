/*
 * At startup, adds a global callback so that a server certificate is accepted only when the TLS
 * handshake reported no policy errors.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace FenriVo.SmartClient.Data.Configuration
{
    public static class StartupConfiguration
    {
        public static void ConfigureOnStartup()
        {
            ServicePointManager.ServerCertificateValidationCallback += (_, __, ___, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
