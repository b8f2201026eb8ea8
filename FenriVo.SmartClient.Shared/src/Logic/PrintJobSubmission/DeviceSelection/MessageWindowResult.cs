namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

/// <summary>
/// The result of displaying the dialog for the <see cref="DeviceSelectionAction.Message"/> or <see cref="DeviceSelectionAction.SendSecurePrint"/> actions.
/// </summary>
public sealed class MessageWindowResult : DeviceSelectionWindowResult
{
    /// <summary>
    /// The action of the user when closing the window.
    /// </summary>
    public MessageWindowAction Action { get; init; }
}
