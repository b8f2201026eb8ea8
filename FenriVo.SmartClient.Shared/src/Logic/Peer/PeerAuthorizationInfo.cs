/*
 * Holds a peer's access and refresh tokens together with the access token's expiration.
 */
namespace FenriVo.SmartClient.Shared.Logic.Peer;

// Serialization support
public sealed class PeerAuthorizationInfo
{
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
    public DateTime AccessTokenExpiration { get; set; }
    public PeerAuthorizationInfo()
    {
    }
    /// <summary>
    /// The info is empty only when both tokens are null or empty; the expiration is ignored.
    /// </summary>
    public bool IsEmpty() => string.IsNullOrEmpty(this.AccessToken) && string.IsNullOrEmpty(this.RefreshToken);

}
