/*
 * Builds a retry/cancel error dialog for a print job that cannot be processed, whose message adds
 * a help link taken from a resource catalog given to the constructor.
 */
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog;
using static FenriVo.SmartClient.Shared.Resources.DeviceSelectionDialog.Messages;
using FenriVo.SmartClientMac.WebView.Serialization;

namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates.MessageTemplates;

internal sealed class UnableToProcessPrintJobMessageTemplate: MessageTemplateBase
{
    private readonly IResourceCatalog? catalog;
    
    public UnableToProcessPrintJobMessageTemplate(IResourceCatalog? catalog)
    {
        this.catalog = catalog;
    }
    
    /// <summary>
    /// A null catalog gives a null link through ?., and the link text reuses the
    /// SecurePrintJobDelayed resource; the third constructor argument is passed as null.
    /// </summary>
    protected override ConfirmCancelDialogConfiguration GetMessageConfiguration() =>
        new(new(UfoLogoDataUri),
            new(MessageConfiguration.MessageType.Error, UnableToProcessPrintJob.Title, UnableToProcessPrintJob.Text,
                catalog?.OfflineModeHelpLink, SecurePrintJobDelayed.LinkText),
            null, ButtonLabel.Retry, ButtonLabel.Cancel);
}
