/*
 * Holds the error code of a JSON error response.
 */
namespace FenriVo.SmartClient.Shared.Logic.Peer.Internal;

using Newtonsoft.Json;

public class OisError
{
    private OisError() { }

    [JsonProperty("error")]
    public string? Error { get; private set; }

    /// <summary>
    /// Only "invalid_client" or "invalid_grant" count; null does not.
    /// </summary>
    [JsonIgnore]
    public bool RequiresReauthentication => this.Error == "invalid_client" || this.Error == "invalid_grant";
}
