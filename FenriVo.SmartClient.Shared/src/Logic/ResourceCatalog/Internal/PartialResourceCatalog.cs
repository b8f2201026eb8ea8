/*
 * Top-level catalog response, of which only the required HelpResources object is read.
 */
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.ResourceCatalog.Internal;

internal sealed class PartialResourceCatalog
{
    [JsonProperty("HelpResources", Required = Required.Always)]
    public PartialHelpResources HelpResources { get; private set; }
}
