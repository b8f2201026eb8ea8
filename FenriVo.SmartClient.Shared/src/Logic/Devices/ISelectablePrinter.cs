/*
 * Identity and location details shown when a user picks a printer, each as its own strong type.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

public interface ISelectablePrinter
{
    DeviceId Id { get; }

    DeviceName Name { get; }

    DeviceSerialNumber SerialNumber { get; }

    DeviceManufacturer Vendor { get; }

    DeviceModelName Model { get; }

    DeviceIpAddress IpAddress { get; }

    DeviceLocationDescription Location { get; }
}
