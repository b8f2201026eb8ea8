/*
 * Shows the message, selection or input window for a job and awaits the user's answer.
 * CancelMessageWindow cancels a message window from code.
 */
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;

public interface IDeviceSelectionWindowService
{
    public Task<MessageWindowAction> ShowMessageWindowAsync(IJob job, MessageWindowState state,
        CancellationToken cancellationToken);

    void CancelMessageWindow();

    /// <summary>
    /// The selection window receives the candidate printers, one excluded device id, and flags for
    /// always showing, secure print and remembering the choice. It returns an ISelectedAction.
    /// </summary>
    public Task<ISelectedAction> ShowSelectionWindowAsync(IJob job,
        IImmutableList<ISelectablePrinter> availableDevices,
        DeviceId excludedDeviceId, bool isSelectionWindowAlwaysShown, bool isSecurePrintOptionEnabled,
        bool allowRememberSelection, DeviceSelectionState state,
        CancellationToken cancellationToken);
    
    /// <summary>
    /// The input window starts from value, and its answer may be null.
    /// </summary>
    public Task<string?> ShowInputWindowAsync(
        IJob job,
        InputWindowState state,
        string value,
        CancellationToken cancellationToken);
}
