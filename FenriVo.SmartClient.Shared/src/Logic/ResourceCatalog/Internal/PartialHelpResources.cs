/*
 * Json.NET view of the help-resources object, holding both help URLs as strings. Required.Always
 * makes a missing or null value fail deserialization.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.ResourceCatalog.Internal;

internal sealed class PartialHelpResources
{
    [JsonProperty("SmartClientForMacHelp", Required = Required.Always)]
    public string SmartClientForMacHelp { get; private set; }

    [JsonProperty("SmartClientForMacOfflineModeHelp", Required = Required.Always)]
    public string SmartClientForMacOfflineModeHelp { get; private set; }
}
