/*
 * The user's action and the chosen printer, which may be null.
 */
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public interface ISelectedAction
{
    DeviceSelectionAction Action { get; }
    ISelectablePrinter? Printer { get; }
}
