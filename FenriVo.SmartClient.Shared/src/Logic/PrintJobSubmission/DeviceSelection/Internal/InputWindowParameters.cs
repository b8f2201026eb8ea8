using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob.Internal;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection.Internal;

/// <summary>
/// Parameters representing the state and data used for Input Window.
/// </summary>
internal sealed class InputWindowParameters : IInputWindowParameters
{
    /// <summary>
    /// Gets the state of the Input window.
    /// </summary>
    public required InputWindowState State { get; init; }

    /// <summary>
    /// Gets the input value string.
    /// </summary>
    public required string InputValue { get; init; }
}
