using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob.Internal;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection.Internal;

/// <summary>
/// Parameters representing the state used for the message window within the print job submission process.
/// </summary>
internal class MessageWindowParameters : IMessageWindowParameters
{
    /// <summary>
    /// Gets the state of the message window.
    /// </summary>
    public MessageWindowState State { get; init; }
}
