/*
 * Mailbox printer model for Newtonsoft.Json with the same fields and JSON names as IppPrinter,
 * plus a required CpcaMailbox. It also implements IIppPrinter, so it can stand wherever an IPP
 * printer is expected.
 */
#pragma warning disable CA1054 // URI-like parameters should not be strings
namespace FenriVo.SmartClient.Shared.Logic.Devices.Internal;

using Newtonsoft.Json;
using FenriVo.Utility.System;
using System.Net;

public sealed class PdfMailboxPrinter : IPdfMailboxPrinter, IIppPrinter, ISelectablePrinter
{
    [JsonProperty("Id")]
    public required DeviceId Id { get; init; }
    
    [JsonProperty("Name")]
    public required DeviceName Name { get; init; }
    
    [JsonProperty("SerialNumber")]
    public required DeviceSerialNumber SerialNumber { get; init; }
    
    [JsonProperty("Vendor")]
    public required DeviceManufacturer Vendor { get; init; }
    
    [JsonProperty("Model")]
    public required DeviceModelName Model { get; init; }
    
    [JsonIgnore]
    // Must not be init! The printer comes from different sources.
    public DeviceIpAddress IpAddress { get; set; }
    
    [JsonProperty("Location")]
    public required DeviceLocationDescription Location { get; init; }
    
    [JsonProperty("IppPrinterUri")]
    // Must not be required as long as downlevel is supported
    public DeviceIppUri IppPrinterUri { get; init; }
    
    /// <summary>
    /// Required, unlike IppPrinterUri, so every object initializer must set it.
    /// </summary>
    [JsonProperty("CpcaMailbox")]
    public required DeviceCpcaMailbox CpcaMailbox { get; init; }

    /// <summary>
    /// Reading yields the address's string form or null; writing null clears it, and a malformed
    /// string throws from IPAddress.Parse.
    /// </summary>
    [JsonProperty("IpAddress")]
    private string IpAddressInternal
    {
        get => IpAddress?.Value.ToString();
        // NB: Private method used by newtonsoft/json to serialize this class
        set => IpAddress = value.IfNotNull(ip => new DeviceIpAddress(IPAddress.Parse(ip)));
    }
}
