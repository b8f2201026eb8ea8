/*
 * Builds an error dialog configuration over UfoLogoDataUri whose message passes no title, only the
 * PublicPrint user-not-licensed text, plus an OKButton-labelled confirm button.
 */
using static FenriVo.SmartClient.Shared.Resources;
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog.Messages;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;

internal sealed class UserNotLicensedMessageTemplate: MessageTemplateBase
{
    protected override ConfirmCancelDialogConfiguration GetMessageConfiguration() =>
        new(new(UfoLogoDataUri),
            new(MessageConfiguration.MessageType.Error,
                text: PublicPrint.SubmissionError.UserNotLicensed), confirmButtonLabel: OKButton);
}
