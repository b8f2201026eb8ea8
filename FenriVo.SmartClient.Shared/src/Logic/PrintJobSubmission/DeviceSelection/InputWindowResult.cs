namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

/// <summary>
/// Represents the result of the input window.
/// </summary>
public class InputWindowResult : DeviceSelectionWindowResult
{
    /// <summary>
    /// The action of the user when closing the window.
    /// </summary>
    public required MessageWindowAction Action { get; init; }

    /// <summary>
    /// The value the user provided in the text box.
    /// </summary>
    public required string InputValue { get; init; }
}
