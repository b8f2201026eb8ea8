/*
 * A selectable printer that can also be reached at an IPP URI.
 */
namespace FenriVo.SmartClient.Shared.Logic.Devices;

public interface IIppPrinter : ISelectablePrinter
{
    DeviceIppUri IppPrinterUri { get; }
}
