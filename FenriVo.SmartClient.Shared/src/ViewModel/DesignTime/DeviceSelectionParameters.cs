/*
 * Fixed device-selection parameters for design time: the window opens in the printer-selection
 * state, secure print and remembering the selection are off, and no printer is excluded or
 * preselected.
 */
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

namespace FenriVo.SmartClient.Shared.ViewModel.DesignTime;

public sealed class DeviceSelectionParameters : IDeviceSelectionParameters, IDeviceSelectionWindowParameters
{
    public DeviceSelectionState State => DeviceSelectionState.SelectPrinter;
    public bool AddSecurePrint => false;
    public bool AllowRememberSelection => false;
    public DeviceId? ExcludedPrinterId => null;
    public DeviceId? RecentSelectedPrinterId => null;
}
