/*
 * Builds a warning dialog for a delayed secure print job. Its link points at the catalog's
 * offline-mode help link. The confirm label is keep-waiting and the cancel label is
 * send-to-device.
 */
using System.Collections.Immutable;
using FenriVo.SmartClient.Shared;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog.Messages.SecurePrintJobDelayed;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;

internal sealed class SecurePrintJobDelayedMessageTemplate(
    IResourceCatalog catalog) : MessageTemplateBase
{
    /// <summary>
    /// No inputElement argument is passed, so the constructor's default applies. A null catalog
    /// gives a null link target while the link text is still set.
    /// </summary>
    protected override ConfirmCancelDialogConfiguration GetMessageConfiguration() => new(
        header: new HeaderConfiguration(UfoLogoDataUri),
        message: new MessageConfiguration(
            messageType: MessageConfiguration.MessageType.Warning,
            title: null,
            text: Text,
            linkTarget: catalog?.OfflineModeHelpLink,
            linkText: LinkText),
        confirmButtonLabel: Resources.DeviceSelectionDialog.ButtonLabel.KeepWaiting,
        cancelButtonLabel: Resources.DeviceSelectionDialog.ButtonLabel.SendToDevice);
}
