/*
 * The choice a user makes in device selection: secure print, direct print or cancel.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public enum DeviceSelectionAction
{
    SecurePrint,
    DirectPrint,
    Cancel
}
