/*
 * Device-selection states with explicit numbers 0 to 7, so values stay stable if members are
 * reordered; SelectPrinter, at 0, is the default.
 */
namespace FenriVo.SmartClient.Logic.Immutable
{
    public enum DeviceSelectionState
    {
        SelectPrinter = 0,
        SecurePrintServerNotReachable = 1,
        SelectedPrinterNotReachable = 2,
        ErrorDuringTransfer = 3,
        ConvertToSecurePrintJob = 4,
        ZeroTrustServerNotReachable = 5,
        SelectedPrinterDoesNotSupportFinishingOptions = 6,
        SelectedPrinterIsLocked = 7
    }
}
