/*
 * Builds the public-print prompt dialog, which asks for one text value that defaultValue
 * pre-fills. The isError flag picks the error or info message type and decides whether the
 * description and the input error text are set. The sign-up link appears only in the error state,
 * and only when a sign-up URI was given.
 */
using System;
using FenriVo.SmartClient.Shared;
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog.Messages.PublicPrint;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;

internal sealed class PublicPrintMessageTemplate(
    bool isError,
    Uri publicSignUpUri,
    string defaultValue) : MessageTemplateBase
{
    protected override ConfirmCancelDialogConfiguration GetMessageConfiguration()
    {
        // Link target and link text share this flag, so neither is set without the other, and a
        // null publicSignUpUri drops both even on error.
        var isFooterRequired = isError && publicSignUpUri != null;

        return new ConfirmCancelDialogConfiguration(
            header: new HeaderConfiguration(UfoLogoDataUri),
            message: new MessageConfiguration(
                messageType: isError
                    ? MessageConfiguration.MessageType.Error
                    : MessageConfiguration.MessageType.Info,
                title: Title,
                text: isError
                    ? InputError.Description
                    : null,
                linkTarget: isFooterRequired
                    ? publicSignUpUri
                    : null,
                linkText: isFooterRequired
                    ? InputError.CreateAccount
                    : null),
            inputElement: new InputElementConfiguration(
                type: InputElementConfiguration.InputElementType.Text,
                question: InputElementSubject,
                label: InputElementLabel,
                defaultValue: defaultValue,
                hint: InputElementHint,
                errorText: isError
                    ? InputError.ErrorMessage
                    : null,
                validationRegex: @"^\s*\S.{0,319}$"),
            confirmButtonLabel: Resources.DeviceSelectionDialog.ButtonLabel.Print,
            cancelButtonLabel: Resources.DeviceSelectionDialog.ButtonLabel.CancelPrint);
    }
}
