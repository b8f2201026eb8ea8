using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class UniversalOutputQueueForwardPrintJobRequest
    {
        /// <summary>
        /// A null device id throws before anything is assigned.
        /// </summary>
        public UniversalOutputQueueForwardPrintJobRequest(DeviceId deviceId, bool requireExclusiveReleaseMode)
        {
            ObjectExtensions.ThrowIfNull(deviceId, nameof(deviceId));
            DeviceId = deviceId;
            RequireExclusiveReleaseMode = requireExclusiveReleaseMode;
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        [JsonProperty("DeviceId")]
        public DeviceId DeviceId
        {
            get;
        }

        /// <summary>
        /// Gets <see langword="true"/> if exclusive release mode is required, <see langword="false"/> otherwise.
        /// </summary>
        [JsonProperty("RequireExclusiveReleaseMode")]
        public bool RequireExclusiveReleaseMode
        {
            // Sent every time; false is written out, not left out.
            get;
        }
    }
}
