/*
 * Holds a peer's client credentials, scope, endpoints, user and credential expiry, with the expiry
 * also exposed as UTC file-time ticks.
 */
using System;

namespace FenriVo.SmartClient.Logic
{
    public class PeerCredentialsInfo
    {
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }

        /// <summary>
        /// Mirrors CredentialsExpiration as a UTC file time; 0 maps to and from DateTime.MinValue,
        /// whose file time is out of range and would otherwise throw.
        /// </summary>
        public long CredentialsExpireTicks
        {
            get
            {
                try
                {
                    return CredentialsExpiration.ToFileTimeUtc();
                }
                catch (ArgumentOutOfRangeException)
                {
                    return 0;
                }
            }
            set
            {
                CredentialsExpiration = value == 0 ? DateTime.MinValue : DateTime.FromFileTimeUtc(value);
            }
        }

        public DateTime CredentialsExpiration { get; set; }
        public string Scope { get; set; }
        public Uri TokenUri { get; set; }
        public Uri RedirectUri { get; set; }
        public Guid? UserId { get; set; }

        /// <summary>
        /// Requires an expiry other than MinValue, a non-empty ClientID, ClientSecret and Scope, a
        /// TokenUri, and a UserId other than Guid.Empty; a null UserId passes that last test.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !CredentialsExpiration.Equals(DateTime.MinValue) && !string.IsNullOrEmpty(ClientID) && !string.IsNullOrEmpty(ClientSecret) && !string.IsNullOrEmpty(Scope) && TokenUri != null && !UserId.Equals(Guid.Empty);
            }
        }
    }
}
