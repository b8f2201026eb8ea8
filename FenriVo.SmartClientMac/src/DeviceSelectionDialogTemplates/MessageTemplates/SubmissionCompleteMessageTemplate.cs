/*
 * Supplies a success dialog configuration built from UfoLogoDataUri with the SubmissionComplete
 * title and text, through the base template's GetMessageConfiguration override.
 */
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog.Messages;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;

internal sealed class SubmissionCompleteMessageTemplate: MessageTemplateBase
{
    protected override ConfirmCancelDialogConfiguration GetMessageConfiguration() =>
        new(new(UfoLogoDataUri),
            new(MessageConfiguration.MessageType.Success, SubmissionComplete.Title, SubmissionComplete.Text));
}
