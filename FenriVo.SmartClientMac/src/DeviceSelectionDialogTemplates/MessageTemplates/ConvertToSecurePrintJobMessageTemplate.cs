/*
 * Builds the warning dialog that asks whether to submit the job as a secure print job. It returns
 * this to MessageTemplateBase through the GetMessageConfiguration override.
 */
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates
{
    sealed class ConvertToSecurePrintJobMessageTemplate : MessageTemplateBase
    {
        protected override ConfirmCancelDialogConfiguration GetMessageConfiguration()
        {
            // The message has no link, so both link arguments are null. The confirm button submits
            // the job as secure print and the other button cancels.
            return new ConfirmCancelDialogConfiguration(
                new HeaderConfiguration(UfoLogoDataUri),
                new MessageConfiguration(
                    MessageConfiguration.MessageType.Warning,
                    DeviceSelectionDialog.Messages.ConvertToSecurePrint.Title,
                    DeviceSelectionDialog.Messages.ConvertToSecurePrint.Text,
                    null,
                    null
                ),
                null,
                DeviceSelectionDialog.ButtonLabel.SubmitAsSecurePrint,
                DeviceSelectionDialog.ButtonLabel.Cancel
            );
        }
    }
}
