/*
 * Builds an error dialog configuration over UfoLogoDataUri with the UnableToApplyLocation title
 * and text.
 */
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog;
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog.Messages;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;

internal sealed class UnableToApplyLocationMessageTemplate: MessageTemplateBase
{
    /// <summary>
    /// The confirm label is ButtonLabel.OK from DeviceSelectionDialog, not the shared OKButton
    /// string the submission templates use.
    /// </summary>
    protected override ConfirmCancelDialogConfiguration GetMessageConfiguration() =>
        new(new(UfoLogoDataUri),
            new(MessageConfiguration.MessageType.Error, UnableToApplyLocation.Title, UnableToApplyLocation.Text),
            confirmButtonLabel: ButtonLabel.OK);
}
