namespace FenriVo.SmartClient.Data.Configuration.Abstraction
{
    using System;
    using JetBrains.Annotations;

    /// <summary>
    /// Represents a IPP print device and can be used to expose such configuration in the UI.
    /// </summary>
    [PublicAPI("This is a central interface for TDP-controlling code to get ipp print devices.")]
    public interface IIppPrinter
    {
        /// <summary>Gets the printers unique identifier; equals UniFLOW CardReaderUniqueID; is determined and stored when a printer is being configured.</summary>
        Guid Id { get; }

        /// <summary>Gets the devices friendly name; equals Device.Model if not explicitly set or assigned via UniFLOW.</summary>
        string Name { get; }

        /// <summary>Gets the serial number.</summary>
        string SerialNumber { get; }

        /// <summary>Gets the vendor.</summary>
        string Vendor { get; }

        /// <summary>Gets the model.</summary>
        string Model { get; }

        /// <summary>Gets the IP address.</summary>
        string IpAddress { get; }

        /// <summary>Gets the location.</summary>
        string Location { get; }

        /// <summary>Gets the print devices Ipp print queue.</summary>
        string IppPrinterUri { get; }
    }
}
