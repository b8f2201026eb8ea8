/*
 * Supplies the dialog settings for an unreachable-server error: the shared logo, the error title
 * and text, then a null argument followed by Retry and Cancel button labels.
 */
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog;
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog.Messages;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;

/// <summary>
/// Error notice offering Retry or Cancel when the server cannot be reached.
/// </summary>
internal sealed class ZeroTrustServerNotReachableMessageTemplate: MessageTemplateBase
{
    /// <summary>
    /// Builds a new configuration on each call and passes no help link or link text, unlike the
    /// print-job error template that also offers Retry and Cancel.
    /// </summary>
    protected override ConfirmCancelDialogConfiguration GetMessageConfiguration() =>
        new(new(UfoLogoDataUri),
            new(MessageConfiguration.MessageType.Error, ZeroTrustServerNotReachable.Title, ZeroTrustServerNotReachable.Text),
            null, ButtonLabel.Retry, ButtonLabel.Cancel);
}
