/*
 * Minimal shape of the resources catalog JSON: only HelpResources.SmartClientForMacHelp is mapped,
 * and both are required, so a body lacking either fails deserialization.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.Data.Remote.Model
{
    internal sealed class PartialResourceCatalog
    {
        [JsonProperty("HelpResources", Required = Required.Always)]
        public PartialHelpResources HelpResources { get; private set; }
    }

    internal sealed class PartialHelpResources
    {
        [UsedImplicitly]
        [JsonProperty("SmartClientForMacHelp", Required = Required.Always)]
        public string SmartClientForMacHelp { get; private set; }
    }
}
