namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using System;
    using System.Net;
    using JetBrains.Annotations;

    /// <summary>
    /// Gets proxy credentials
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to obtain proxy credentials.")]
    public interface IProxyCredentialProvider
    {
        /// <summary>
        /// Gets the credentials or null
        /// </summary>
        ICredentials GetCredentials(Uri proxyServerUri);
    }
}
