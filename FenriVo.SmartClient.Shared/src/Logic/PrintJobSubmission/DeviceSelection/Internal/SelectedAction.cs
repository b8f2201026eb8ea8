using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection.Internal;

/// <summary>
/// Entity with information about an user selection during device selection.
/// </summary>
internal class SelectedAction : ISelectedAction
{
    /// <summary>
    /// Gets the device selection action chosen by the user.
    /// </summary>
    public DeviceSelectionAction Action { get; init; }

    /// <summary>
    /// Gets the selected printer device.
    /// </summary>
    /// <remarks>
    ///  Only specified if <see cref="Action"/> is <see cref="DeviceSelectionAction.DirectPrint"/>.
    /// </remarks>
    public ISelectablePrinter? Printer { get; init; }
}
