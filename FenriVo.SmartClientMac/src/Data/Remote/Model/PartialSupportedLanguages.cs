/*
 * Maps only the required SupportedHelpIetfLanguageTags array of the languages response; a body
 * without it fails deserialization.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace FenriVo.SmartClientMac.Data.Remote.Model
{
    public sealed class PartialSupportedLanguages
    {
        [UsedImplicitly]
        [JsonProperty("SupportedHelpIetfLanguageTags", Required = Required.Always)]
        public List<string> SupportedHelpIetfLanguageTags { get; private set; }
    }
}
