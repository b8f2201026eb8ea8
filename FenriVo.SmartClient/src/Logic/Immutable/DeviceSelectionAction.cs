/*
 * Choice recorded in IDeviceSelectionViewModel.Action: four possible actions.
 */
namespace FenriVo.SmartClient.Logic.Immutable
{
    public enum DeviceSelectionAction
    {
        SecurePrint,
        DirectPrint,
        Cancel,
        Continue
    }
}
