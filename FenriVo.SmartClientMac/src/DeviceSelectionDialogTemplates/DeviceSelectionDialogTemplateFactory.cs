/*
 * Turns the state carried by a parameters object into a freshly built HTML template, with one
 * static method per window kind: printer selection, message window and input window. Each call is
 * independent and keeps no state. The two async methods take lazily loaded values and await them
 * only inside the switch arms whose template constructors need them, so the returned Task can
 * complete without waiting when no such arm is chosen. Each method returns a different base type,
 * and every template in its arms must convert to that type.
 */
namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates;

using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;
using FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;
using FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.PrinterSelectionTemplates;
using FenriVo.Utility.System;

/// <summary>
/// Maps each dialog state to a new template instance; an unknown state throws instead of showing a
/// blank dialog.
/// </summary>
public static class DeviceSelectionDialogTemplateFactory
{
    /// <summary>
    /// Five printer states are mapped, and all five templates must convert to
    /// PrinterSelectionTemplateBase for the switch expression to compile.
    /// </summary>
    public static PrinterSelectionTemplateBase GetDeviceSelectionTemplate(IDeviceSelectionParameters parameters)
    {
        parameters.ThrowIfNull(nameof(parameters));
        // Every new DeviceSelectionState value needs an entry here, or it reaches the throwing
        // default.
        return parameters.State switch
        {
            DeviceSelectionState.SelectPrinter => new SelectPrinterDialogTemplate(),
            DeviceSelectionState.SecurePrintServerNotReachable => new SecurePrintServerNotReachableTemplate(),
            DeviceSelectionState.SelectedPrinterNotReachable => new SelectedPrinterNotReachableTemplate(),
            DeviceSelectionState.SelectedPrinterDoesNotSupportFinishingOptions => new SelectedPrinterDoesNotSupportFinishingOptionsTemplate(),
            DeviceSelectionState.SelectedPrinterIsLocked => new SelectedPrinterIsLockedTemplate(),
            _ => throw new System.ComponentModel.InvalidEnumArgumentException(nameof(parameters.State), (int)parameters.State, typeof(DeviceSelectionState)),
        };
    }

    /// <summary>
    /// Three of the twelve mapped states, EmergencyPrinterUnreachable, UnableToProcessPrintJob and
    /// SecurePrintJobDelayed, pass the awaited catalog to their constructor. For the other nine no
    /// await runs, so the returned task is already complete.
    /// </summary>
    public static async Task<MessageTemplateBase> GetMessageWindowTemplateAsync(IMessageWindowParameters parameters, LazyAsync<IResourceCatalog> catalog)
    {
        parameters.ThrowIfNull(nameof(parameters));
        // The catalog argument is checked on every call, even when the chosen state will not use
        // it, so callers must always supply one.
        catalog.ThrowIfNull(nameof(catalog));

        // The catalog is awaited only for the states whose templates need it, so other states skip
        // the load.
        return parameters.State switch
        {
            MessageWindowState.ErrorDuringTransfer => new ErrorDuringTransferMessageTemplate(),
            MessageWindowState.UnableToApplyLocation => new UnableToApplyLocationMessageTemplate(),
            MessageWindowState.ConvertToSecurePrintJob => new ConvertToSecurePrintJobMessageTemplate(),
            MessageWindowState.ZeroTrustServerNotReachable => new ZeroTrustServerNotReachableMessageTemplate(),
            MessageWindowState.SelectedPrinterCannotHoldDocument => new SelectedPrinterCannotHoldDocumentMessageTemplate(),
            MessageWindowState.EmergencyPrinterUnreachable => new EmergencyPrinterUnreachableMessageTemplate(await catalog),
            MessageWindowState.UnableToProcessPrintJob => new UnableToProcessPrintJobMessageTemplate(await catalog),
            MessageWindowState.SecurePrintJobDelayed => new SecurePrintJobDelayedMessageTemplate(await catalog),
            MessageWindowState.SubmissionComplete => new SubmissionCompleteMessageTemplate(),
            MessageWindowState.PrintJobTooLarge => new PrintJobTooLargeMessageTemplate(),
            MessageWindowState.UserNotLicensed => new UserNotLicensedMessageTemplate(),
            MessageWindowState.SubmissionFailed => new SubmissionFailedMessageTemplate(),
            _ => throw new System.ComponentModel.InvalidEnumArgumentException(nameof(parameters.State), (int)parameters.State, typeof(MessageWindowState))
        };
    }

    /// <summary>
    /// Both mapped states await the sign-up address, so each valid call loads it. They differ in
    /// isError and input: EnterPublicPrintUser passes false and null, while
    /// FailedToResolvePublicPrintUser passes true and parameters.InputValue, so that template
    /// receives what the user typed earlier.
    /// </summary>
    public static async Task<DeviceSelectionDialogTemplateBase> GetInputWindowTemplateAsync(IInputWindowParameters parameters, LazyAsync<Uri> publicSignUpUri)
    {
        parameters.ThrowIfNull(nameof(parameters));
        publicSignUpUri.ThrowIfNull(nameof(publicSignUpUri));

        // Default shows the empty login form; PublicPrintValue fills it in with the value already
        // entered.
        return parameters.State switch
        {
            InputWindowState.EnterPublicPrintUser => new PublicPrintMessageTemplate(isError: false, await publicSignUpUri, null),
            InputWindowState.FailedToResolvePublicPrintUser => new PublicPrintMessageTemplate(isError: true, await publicSignUpUri, parameters.InputValue),
            _ => throw new System.ComponentModel.InvalidEnumArgumentException(nameof(parameters.State), (int)parameters.State, typeof(MessageWindowState))
        };
    }
}
