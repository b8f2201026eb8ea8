/*
 * Holds a peer's client credentials, scope and endpoints. The credential expiration is exposed
 * both as a DateTime and as file time ticks, and IsValid checks that the required parts are
 * present.
 */
namespace FenriVo.SmartClient.Shared.Logic.Peer;

public class PeerCredentialsInfo
{
    public string ClientID { get; set; }
    public string ClientSecret { get; set; }
    /// <summary>
    /// Stored as file time ticks, so setting a value converts it back to a UTC DateTime; zero stands for no expiration.
    /// </summary>
    public long CredentialsExpireTicks
    {
        get
        {
            // Any expiration earlier than the file time epoch, including DateTime.MinValue, reads
            // as 0, and the setter maps 0 back to DateTime.MinValue, so a missing expiration
            // survives a round trip.
            return this.CredentialsExpiration < DateTime.FromFileTimeUtc(0) ? 0 : this.CredentialsExpiration.ToFileTimeUtc();
        }
        set
        {
            this.CredentialsExpiration = value == 0 ? DateTime.MinValue : DateTime.FromFileTimeUtc(value);
        }
    }

    public DateTime CredentialsExpiration { get; set; }

    public string Scope { get; set; }

    public Uri TokenUri { get; set; }
    public Uri RedirectUri { get; set; }
    public Guid? UserId { get; set; }

    public bool IsValid
    {
        get
        {
            // To be valid, the credentials need a set expiration, a non-empty ID, secret and
            // scope, and a token URI; RedirectUri is not checked.
            return
                !this.CredentialsExpiration.Equals(DateTime.MinValue) &&
                !string.IsNullOrEmpty(this.ClientID) &&
                !string.IsNullOrEmpty(this.ClientSecret) &&
                !string.IsNullOrEmpty(this.Scope) &&
                this.TokenUri != null && this.UserId != Guid.Empty;
        }
    }

    public PeerCredentialsInfo()
    {
    }
}
