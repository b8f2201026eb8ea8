/*
 * Describes an IPP printer as an immutable object that Json.NET can round-trip: the constructor
 * sets every property, and each property carries an explicit JSON key.
 */
using System;
using Newtonsoft.Json;
using FenriVo.SmartClient.Data.Configuration.Abstraction;

namespace FenriVo.SmartClient.Data.Configuration.Implementation
{
    public sealed class IppPrinter : IIppPrinter
    {
        /// <summary>
        /// Json.NET can build the object through this constructor by matching parameters to keys by
        /// name. No value is checked, so nulls pass straight through.
        /// </summary>
        public IppPrinter(
            Guid id,
            string name,
            string serialNumber,
            string vendor,
            string model,
            string ipAddress,
            string location,
            string ippPrinterUri)
        {
            Id = id;
            Name = name;
            SerialNumber = serialNumber;
            Vendor = vendor;
            Model = model;
            IpAddress = ipAddress;
            Location = location;
            IppPrinterUri = ippPrinterUri;
        }

        /// <summary>
        /// The key comes from nameof, so renaming a property also renames its JSON key and breaks
        /// reading data written under the old name.
        /// </summary>
        [JsonProperty(nameof(Id))]
        public Guid Id { get; private set; }

        [JsonProperty(nameof(Name))]
        public string Name { get; private set; }

        [JsonProperty(nameof(SerialNumber))]
        public string SerialNumber { get; private set; }

        [JsonProperty(nameof(Vendor))]
        public string Vendor { get; private set; }

        [JsonProperty(nameof(Model))]
        public string Model { get; private set; }

        [JsonProperty(nameof(IpAddress))]
        public string IpAddress { get; private set; }

        [JsonProperty(nameof(Location))]
        public string Location { get; private set; }

        [JsonProperty(nameof(IppPrinterUri))]
        public string IppPrinterUri { get; private set; }
    }
}
