/*
 * Json.Net target for a device selection message. The private constructor and private setters mean
 * instances come only from deserialization, filled from the Parameters, PrinterId and
 * TimeToRememberMinutes keys.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClientMac.WebView.Serialization;

public sealed class DeviceSelectionMessage : MessageBase
{
    /// <summary>
    /// Standard constructor enables Json.Net to construct this class from Json.
    /// </summary>
    [JsonConstructor]
    private DeviceSelectionMessage()
    {
    }

    [JsonProperty("Parameters")]
    public DeviceSelectionParameters Parameters { get; private set; }
    
    public sealed class DeviceSelectionParameters
    {
        [JsonProperty("PrinterId")]
        public DeviceId PrinterId { get; private set; }
        
        /// <summary>
        /// Nullable, so a message without this key deserializes to null.
        /// </summary>
        [JsonProperty("TimeToRememberMinutes")]
        public int? TimeToRememberMinutes { get; private set; }
    }
}
