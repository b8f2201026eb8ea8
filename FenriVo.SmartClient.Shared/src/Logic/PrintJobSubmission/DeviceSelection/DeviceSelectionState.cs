/*
 * States of the device selection window. SelectPrinter is 0 and is therefore the default.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public enum DeviceSelectionState
{
    SelectPrinter,
    SecurePrintServerNotReachable,
    SelectedPrinterNotReachable,
    SelectedPrinterDoesNotSupportFinishingOptions,
    SelectedPrinterIsLocked
}
