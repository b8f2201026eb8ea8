/*
 * Builds the fixed error dialog for a print job that is too large. It uses an error-type message
 * with no title or link and the too-large text. Only the OK confirm label is set; the cancel label
 * is left null.
 */
using FenriVo.SmartClient.Shared;
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog.Messages.PublicPrint;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;

internal sealed class PrintJobTooLargeMessageTemplate : MessageTemplateBase
{
    protected override ConfirmCancelDialogConfiguration GetMessageConfiguration() => new(
        header: new HeaderConfiguration(UfoLogoDataUri),
        message: new MessageConfiguration(
            messageType: MessageConfiguration.MessageType.Error,
            title: null,
            text: SubmissionError.PrintJobTooLarge,
            linkTarget: null,
            linkText: null),
        inputElement: null,
        confirmButtonLabel: Resources.OKButton,
        cancelButtonLabel: null);
}
