/*
 * Builds the warning dialog shown after an error while transferring the job. It has a logo header,
 * no help link, and retry or cancel buttons.
 */
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates
{
    sealed class ErrorDuringTransferMessageTemplate : MessageTemplateBase
    {
        protected override ConfirmCancelDialogConfiguration GetMessageConfiguration()
        {
            // Same layout as the secure-print conversion dialog. Only the title, the text and the
            // confirm label differ, and here the confirm label is retry.
            return new ConfirmCancelDialogConfiguration(
                new HeaderConfiguration(UfoLogoDataUri),
                new MessageConfiguration(
                    MessageConfiguration.MessageType.Warning,
                    DeviceSelectionDialog.Messages.ErrorDuringTransfer.Title,
                    DeviceSelectionDialog.Messages.ErrorDuringTransfer.Text,
                    null,
                    null
                ),
                null,
                DeviceSelectionDialog.ButtonLabel.Retry,
                DeviceSelectionDialog.ButtonLabel.Cancel
            );
        }
    }
}
