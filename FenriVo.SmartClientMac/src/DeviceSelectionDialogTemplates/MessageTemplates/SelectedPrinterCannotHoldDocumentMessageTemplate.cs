/*
 * Builds a warning dialog for when the selected printer cannot hold the document, titled and
 * worded from the printer-cannot-hold-document resources. It passes no link and no inputElement
 * argument, and labels confirm as print-job and cancel as back.
 */
using FenriVo.SmartClient.Shared;
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog.Messages.PrinterCannotHoldDocument;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;

internal sealed class SelectedPrinterCannotHoldDocumentMessageTemplate : MessageTemplateBase
{
    protected override ConfirmCancelDialogConfiguration GetMessageConfiguration() => new(
        header: new HeaderConfiguration(UfoLogoDataUri),
        message: new MessageConfiguration(
            messageType: MessageConfiguration.MessageType.Warning,
            title: Title,
            text: Text,
            linkTarget: null,
            linkText: null),
        confirmButtonLabel: Resources.DeviceSelectionDialog.ButtonLabel.PrintJob,
        cancelButtonLabel: Resources.DeviceSelectionDialog.ButtonLabel.Back);
}
