/*
 * Provides the base for HTML templates of the device selection dialog. The public GetHtmlContent
 * reads the template file named by the subclass from the app bundle's resource folder. It hands
 * that text, in a StringBuilder, to the subclass overload that builds the final HTML. Subclasses
 * also get shared JSON settings.
 */
namespace FenriVo.SmartClientMac.DeviceSelectionDialogTemplates;

using System.IO;
using System.Text;

using Foundation;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using FenriVo.SmartClient.Shared.Infrastructure.Json.Converters;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.DeviceSelection;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.IppJob;
using static FenriVo.SmartClient.Shared.Resources;
using FenriVo.Utility.System;

public abstract class DeviceSelectionDialogTemplateBase
{
    protected DeviceSelectionDialogTemplateBase()
    {
        // Built once per instance and exposed read-only to subclasses; StringEnumConverter writes
        // enum values as their names rather than numbers.
        this.JsonSerializerSettings = new JsonSerializerSettings
        {
            Converters =
                {
                    new StrongTypeJsonConverter(),
                    new StringEnumConverter()
                }
        };
    }

    protected JsonSerializerSettings JsonSerializerSettings { get; }

    protected abstract string TemplateFileName { get; }

    public string GetHtmlContent(IDeviceSelectionInformation deviceSelectionInformation)
    {
        // The path is rebuilt and the file reread on every call, and OpenRead throws if the file
        // is missing from the bundle.
        var fileInfo = new FileInfo(Path.Combine(NSBundle.MainBundle.ResourcePath, this.TemplateFileName));
        using (FileStream stream = fileInfo.OpenRead())
        {
            using (var streamReader = new System.IO.StreamReader(stream))
            {
                return this.GetHtmlContent(deviceSelectionInformation, new StringBuilder(streamReader.ReadToEnd()));
            }
        }
    }

    /// <summary>
    /// Receives the whole template text and returns the finished HTML.
    /// </summary>
    protected abstract string GetHtmlContent(IDeviceSelectionInformation deviceSelectionInformation, StringBuilder templateContent);
}
