/*
 * A printer entry from universal output queue JSON; Newtonsoft builds it through the private
 * constructor and fills the private init properties through their JsonProperty attributes. The IP
 * address travels as text through the private IpAddressInternal property and is exposed as a typed
 * DeviceIpAddress.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.Devices;
using System.Net;

namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel
{
    public sealed class UniversalOutputQueuePrinter
    {
        [JsonConstructor]
        private UniversalOutputQueuePrinter() { }

        [JsonProperty("Id")]
        public DeviceId Id
        {
            get;
            private init;
        }

        [JsonProperty("Name")]
        public DeviceName Name
        {
            get;
            private init;
        }

        [JsonProperty("SerialNumber")]
        public DeviceSerialNumber SerialNumber
        {
            get;
            private init;
        }

        [JsonProperty("Vendor")]
        public DeviceManufacturer Vendor
        {
            get;
            private init;
        }

        [JsonProperty("Model")]
        public DeviceModelName Model
        {
            get;
            private init;
        }

        /// <summary>
        /// Not bound directly; the JSON IpAddress field is bound to IpAddressInternal instead.
        /// </summary>
        [JsonIgnore]
        public DeviceIpAddress IpAddress
        {
            get;
            private set;
        }

        [JsonProperty("Location")]
        public DeviceLocationDescription Location
        {
            get;
            private init;
        }

        [JsonProperty("IppPrinterUri")]
        public DeviceIppUri IppPrinterUri
        {
            get;
            private init;
        }

        [JsonProperty("CpcaMailbox")]
        public DeviceCpcaMailbox CpcaMailbox
        {
            get;
            private init;
        }

        [JsonProperty("IpAddress")]
        private string IpAddressInternal
        {
            // Serializing requires IpAddress to be set, because its Value is read; deserializing
            // uses IPAddress.Parse, which accepts IPv4 or IPv6 and throws FormatException for text
            // such as "abc".
            get => IpAddress.Value.ToString();
            set => IpAddress = new DeviceIpAddress(IPAddress.Parse(value));
        }
    }
}
