/*
 * Message window parameters. State is init-only, so it is set once at creation.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public interface IMessageWindowParameters : IDeviceSelectionWindowParameters
{
    MessageWindowState State { get; init; }
}
