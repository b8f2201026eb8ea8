/*
 * Json.NET shape of the languages response: a required, non-null list of supported help language
 * tags.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.ResourceCatalog.Internal;

public sealed class PartialSupportedLanguages
{
    [JsonProperty("SupportedHelpIetfLanguageTags", Required = Required.Always)]
    public List<string> SupportedHelpIetfLanguageTags { get; private set; }
}
