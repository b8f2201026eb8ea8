using System;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    /// <summary>
    /// Both members are required by Json.NET; a reply missing either fails to deserialize.
    /// </summary>
    public sealed class PrintSubmissionComponentEmergencyModeStatus
    {
        /// <summary>The number of remaining minutes until the emergency mode ends.</summary>
        [JsonProperty(Required = Required.Always)]
        public required UInt32 RemainingTimeInMinutes { get; init; }

        /// <summary>The binary state the emergency mode is currently in.</summary>
        [JsonProperty(Required = Required.Always)]
        public required PrintSubmissionComponentEmergencyMode Mode { get; init; }
    }
}
