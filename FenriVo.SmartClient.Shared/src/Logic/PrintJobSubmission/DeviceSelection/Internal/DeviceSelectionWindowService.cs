/*
 * Runs a blocking exchange with a dialog for three kinds of window: device selection, message and
 * input. Each Show method publishes a DeviceSelectionInformation and raises the change event. It
 * then opens the dialog through IDialogs and polls until a callback method or CancelMessageWindow
 * clears a shared flag. The callbacks store the user's answer in fields, and the Show method
 * returns that answer after the wait. The flag, the current job and the answer fields are single
 * fields shared by all three kinds of window. Device selection can skip the dialog when a
 * remembered choice is still valid, or when exactly one option exists.
 */
using FenriVo.Ipp.Logic.Jobs;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Devices;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob.Internal;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using System.Collections.Immutable;
using System.ComponentModel;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.Utility.System;
using FenriVo.Ipp.Codec;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection.Internal;

/// <summary>
/// Service responsible for managing device selection and message window interactions during print job submission.
/// Coordinates between the UI layer and business logic through dialog coordination and state management.
/// </summary>
internal sealed class DeviceSelectionWindowService : IDeviceSelectionWindowService, IDeviceSelectionWindowCallbackService
{
    #region Initialize object

    public DeviceSelectionWindowService(IDialogs dialogs, ILogger logger)
    {
        dialogs.ThrowIfNull(nameof(dialogs));
        logger.ThrowIfNull(nameof(logger));

        this.dialogs = dialogs;
        this.logger = logger;
    }

    #endregion

    #region IDeviceSelectionWindowService

    public event Events.EventHandler<IDeviceSelectionWindowService, EventArgs>? DeviceSelectionInformationChanged;

    public IDeviceSelectionInformation? DeviceSelectionInformation { get; private set; }

    /// <summary>
    /// The answer arrives through MessageWindowCallback or CancelMessageWindow, which set
    /// lastSelectedMessageWindowAction before ending the wait; a cancelled token ends the wait with
    /// an exception from the polling delay instead.
    /// </summary>
    public async Task<MessageWindowAction> ShowMessageWindowAsync(IJob job, MessageWindowState state, CancellationToken cancellationToken)
    {
        await ShowDeviceSelectionWindowAsync(job, new DeviceSelectionInformation()
        {
            Parameters = new MessageWindowParameters
            {
                State = state
            },
            SelectablePrinters = [],
            JobDetails = new JobDetails(job.Id, job.JobName.Value.WithoutLanguage!)
        }, cancellationToken);

        return lastSelectedMessageWindowAction;
    }

    /// <summary>
    /// This ends whichever wait is running, not only a message window, by clearing the flag the
    /// polling loop checks; when no window is showing it does nothing.
    /// </summary>
    public void CancelMessageWindow()
    {
        if (isWindowShowing)
        {
            lastSelectedMessageWindowAction = MessageWindowAction.Cancel;
            dialogs.HideDeviceSelectionDialog();
            isWindowShowing = false;
        }
    }

    public async Task<ISelectedAction> ShowSelectionWindowAsync(IJob job, IImmutableList<ISelectablePrinter> deviceList, DeviceId excludedDeviceId, bool isSelectionWindowAlwaysShown, bool isSecurePrintOptionEnabled, bool allowRememberSelection, DeviceSelectionState state, CancellationToken cancellationToken)
    {
        job.ThrowIfNull(nameof(job));
        deviceList.ThrowIfNull(nameof(deviceList));

        // This drops every device whose Id equals excludedDeviceId and keeps the rest in order;
        // Except also removes repeated entries.
        List<ISelectablePrinter> availableDevices = deviceList.Except(deviceList.Where(device => device.Id == excludedDeviceId)).ToList();

        try
        {
            ISelectedAction? rememberedActionSelection = GetRememberedActionSelection();
            // The && binds tighter than the ||. A remembered SecurePrint is reused while secure
            // print is still offered, and a remembered DirectPrint is reused only while its
            // printer is still among the available devices; in both cases no window appears.
            if (isSecurePrintOptionEnabled && rememberedActionSelection?.Action == DeviceSelectionAction.SecurePrint ||
                availableDevices.FirstOrDefault(availableDevice => availableDevice.Id == rememberedActionSelection?.Printer?.Id) is not null && rememberedActionSelection?.Action == DeviceSelectionAction.DirectPrint)
            {
                return rememberedActionSelection;
            }

            // With secure print on and no devices, 0 + 1 = 1 picks SecurePrint; with one device
            // and secure print off, 1 + 0 = 1 picks that device. Zero options still show the
            // window. An automatic pick is not remembered, but it can become the recent printer
            // hint next time.
            if (availableDevices.Count + (isSecurePrintOptionEnabled ? 1 : 0) == 1 && !isSelectionWindowAlwaysShown)
            {
                lastSelectedDeviceSelectionAction = isSecurePrintOptionEnabled
                    ? new SelectedAction
                    {
                        Action = DeviceSelectionAction.SecurePrint
                    }
                    : new SelectedAction
                    {
                        Action = DeviceSelectionAction.DirectPrint,
                        Printer = availableDevices[0]
                    };
            }
            else
            {
                // The recent printer hint is the last chosen printer's Id, but only if that
                // printer is still available; the user's answer arrives through
                // DeviceSelectionCallback.
                await ShowDeviceSelectionWindowAsync(job, new DeviceSelectionInformation
                {
                    Parameters = new DeviceSelectionParameters
                    {
                        State = state,
                        AddSecurePrint = isSecurePrintOptionEnabled,
                        AllowRememberSelection = allowRememberSelection,
                        ExcludedPrinterId = excludedDeviceId,
                        RecentSelectedPrinterId = availableDevices.FirstOrDefault(device => device.Id == lastSelectedDeviceSelectionAction?.Printer?.Id) is not null ? lastSelectedDeviceSelectionAction?.Printer?.Id : null
                    },
                    JobDetails = new JobDetails(job.Id, job.JobName.Value.WithoutLanguage!),
                    SelectablePrinters = availableDevices
                }, cancellationToken);
            }
        }
        catch (InvalidIppConfigurationException ex)
        {
            // If this exception escapes any step above, the job is cancelled after logging and
            // alerting the user; other exceptions, cancellation included, propagate.
            logger.Error(ex, $"Job {job.ToHumanReadableIdentifier()} could not be processed due to an invalid IPP configuration.");
            dialogs.ShowAlert(UniFlowOnlineSubmissionService.Title, UniFlowOnlineSubmissionService.InvalidIppConfiguration);
            return new SelectedAction() { Action = DeviceSelectionAction.Cancel, Printer = null };
        }

        // lastSelectedDeviceSelectionAction outlives single calls, so this returns whatever the
        // callback or the automatic pick last stored; it yields Cancel only if no choice was ever
        // made.
        return lastSelectedDeviceSelectionAction ?? new SelectedAction() { Action = DeviceSelectionAction.Cancel, Printer = null };
    }

    public async Task<string?> ShowInputWindowAsync(IJob job, InputWindowState state, string? value, CancellationToken cancellationToken)
    {
        // This is cleared first, so that a window ended by CancelMessageWindow returns null
        // instead of the previous call's input.
        _lastInputValue = null;

        // Show input window and wait for response
        await ShowDeviceSelectionWindowAsync(job, new DeviceSelectionInformation
        {
            Parameters = new InputWindowParameters
            {
                State = state,
                InputValue = value
            },
            JobDetails = new JobDetails(job.Id, job.JobName.Value.WithoutLanguage!),
            SelectablePrinters = []
        }, cancellationToken);

        return _lastInputValue;
    }

    public void DeviceSelectionCallback(DeviceSelectionAction action, JobId jobId, ISelectablePrinter? printer, TimeSpan? timeToRememberChoice)
    {
        #region debugging
        // These checks only log, and the answer is stored regardless. Because of the short
        // circuit, DeviceSelectionInformation is read only while a window is showing.
        if (!isWindowShowing || DeviceSelectionInformation!.Parameters is not IDeviceSelectionParameters)
        {
            logger.Error($"Unexpected state: Program execution resumed while waiting for user interaction.");
        }
        if (jobId != currentJob!.Id)
        {
            logger.Error($"Unexpected state: Current Job Id changed while waiting for user interaction.");
        }
        #endregion

        try
        {
            switch (action)
            {
                case DeviceSelectionAction.DirectPrint:
                case DeviceSelectionAction.SecurePrint:
                    lastSelectedDeviceSelectionAction = new SelectedAction { Action = action, Printer = printer };
                    // A null remember time clears any earlier remembered choice; a time keeps this
                    // choice until it expires.
                    SetRememberedActionSelection(lastSelectedDeviceSelectionAction, timeToRememberChoice);
                    break;
                case DeviceSelectionAction.Cancel:
                    // Cancel leaves the remembered choice untouched.
                    lastSelectedDeviceSelectionAction = new SelectedAction { Action = action };
                    break;
                default:
                    throw new InvalidEnumArgumentException(nameof(action), (int)action, typeof(DeviceSelectionAction));
            }
        }
        catch (Exception ex)
        {
            // An unknown action ends up logged here, the earlier selection stays, and the wait
            // still ends below.
            logger.Error(ex, $"Error in DeviceSelectionCallback: " + ex.Message);
        }

        isWindowShowing = false;
    }

    public void MessageWindowCallback(MessageWindowAction action, JobId jobDetailsId)
    {
        #region debugging
        if (!isWindowShowing || DeviceSelectionInformation!.Parameters is not IMessageWindowParameters)
        {
            logger.Error($"Unexpected state: Program execution resumed while waiting for user interaction.");
        }
        #endregion

        lastSelectedMessageWindowAction = action;
        isWindowShowing = false;
    }

    public void InputWindowCallback(MessageWindowAction action, string? enteredValue, JobId jobDetailsId)
    {
        #region debugging
        if (!isWindowShowing || DeviceSelectionInformation!.Parameters is not IInputWindowParameters)
        {
            logger.Error($"Unexpected state: Program execution resumed while waiting for user interaction.");
        }
        #endregion

        // Input and message windows share this field; ShowInputWindowAsync returns only the
        // entered value.
        lastSelectedMessageWindowAction = action;
        _lastInputValue = enteredValue;
        isWindowShowing = false;
    }

    #endregion

    #region Private methods

    private async Task ShowDeviceSelectionWindowAsync(IJob job, IDeviceSelectionInformation deviceSelectionInformation, CancellationToken cancellationToken)
    {
        // The flag is set before the event and the dialog call, so a callback arriving during
        // either one still ends the wait; set afterwards, it would overwrite that callback's reset
        // and the loop would not end.
        isWindowShowing = true;
        currentJob = job;

        DeviceSelectionInformation = deviceSelectionInformation;
        // Listeners receive default, that is null, EventArgs and read the new
        // DeviceSelectionInformation, which is already assigned.
        DeviceSelectionInformationChanged?.Invoke(this, default);

        dialogs.ShowDeviceSelectionDialog();

        // Polls every 100 ms until a callback or CancelMessageWindow clears the flag; cancellation throws out of
        // Task.Delay and leaves isWindowShowing set to true.
        while (isWindowShowing)
        {
            await Task.Delay(100, cancellationToken);
        }
    }

    private void SetRememberedActionSelection(ISelectedAction action, TimeSpan? rememberDeviceTime)
    {
        // For example, a 15 minute TimeSpan keeps the choice until the current UTC time plus 15
        // minutes; null clears any remembered choice.
        _rememberedAction = (rememberDeviceTime is not null) ? new RememberedAction(action, DateTime.UtcNow.Add((TimeSpan)rememberDeviceTime)) : null;
    }

    private ISelectedAction? GetRememberedActionSelection()
    {
        // Expired entries are dropped only when read; at exactly RememberedUntil the choice still
        // counts.
        if (_rememberedAction is not null && _rememberedAction.RememberedUntil < DateTime.UtcNow)
        {
            _rememberedAction = null;
        }

        return _rememberedAction;
    }

    #endregion

    #region Variables

    private readonly IDialogs dialogs;
    private readonly ILogger logger;
    private bool isWindowShowing = false;
    private IJob? currentJob;

    private ISelectedAction? lastSelectedDeviceSelectionAction;
    private MessageWindowAction lastSelectedMessageWindowAction;
    /// <summary>
    /// This holds at most one remembered choice, shared by every job this instance handles.
    /// </summary>
    private IRememberedAction? _rememberedAction;
    private string? _lastInputValue = null;

    #endregion
}
