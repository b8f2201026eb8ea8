/*
 * Serializable dialog header that holds only a logo value, stored unchecked, null included.
 */
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.WebView.Serialization;

public sealed class HeaderConfiguration 
{
    public HeaderConfiguration(string logo)
    {
        this.Logo = logo;
    }

    [JsonProperty("logo")]
    public string Logo { get; }
}
