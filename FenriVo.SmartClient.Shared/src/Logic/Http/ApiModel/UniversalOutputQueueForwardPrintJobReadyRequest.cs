/*
 * JSON body reporting the spool file upload status for a device; both values are fixed at
 * construction and serialized as DeviceId and Status.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class UniversalOutputQueueForwardPrintJobReadyRequest
    {
        public UniversalOutputQueueForwardPrintJobReadyRequest(DeviceId deviceId, SpoolFileUploadStatus status)
        {
            // deviceId goes through ThrowIfNull before it is stored; status is stored without a
            // check.
            ObjectExtensions.ThrowIfNull(deviceId, nameof(deviceId));
            DeviceId = deviceId;
            Status = status;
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
        /// Gets the status.
        /// </summary>
        [JsonProperty("Status")]
        public SpoolFileUploadStatus Status
        {
            get;
            // Private setter, assigned only in the constructor.
            private set;
        }
    }
}
