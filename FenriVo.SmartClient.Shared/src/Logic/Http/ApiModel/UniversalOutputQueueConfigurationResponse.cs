/*
 * Universal output queue settings read from JSON through the private JsonConstructor, with public
 * setters for Newtonsoft to fill.
 */
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class UniversalOutputQueueConfigurationResponse
    {
        /// <summary>
        /// This flag and the next two have no Required setting, so a missing property leaves them
        /// false.
        /// </summary>
        [JsonProperty("IsUniversalOutputQueueEnabled")]
        public bool IsUniversalOutputQueueEnabled
        {
            get;
            set;
        }

        [JsonConstructor]
        private UniversalOutputQueueConfigurationResponse()
        {
        }

        [JsonProperty("IsSecurePrintOptionEnabled")]
        public bool IsSecurePrintOptionEnabled
        {
            get;
            set;
        }

        [JsonProperty("IsSelectionWindowAlwaysShown")]
        public bool IsSelectionWindowAlwaysShown
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether zero trust configuration is enabled.
        /// </summary>
        [JsonProperty(Required = Required.DisallowNull)]
        public bool IsZeroTrustConfigurationEnabled
        {
            // DisallowNull lets the property be absent, which leaves false, but a JSON null makes
            // deserialization fail.
            get;
            set;
        }

        /// <summary>
        /// Gets the maximum request payload length.
        /// </summary>
        [JsonProperty(Required = Required.DisallowNull)]
        public ulong MaximumRequestPayloadLength
        {
            // Same rule: an absent property gives 0, and a null fails.
            get;
            set;
        }
    }
}
