/*
 * Lists the supported languages as an immutable list of IsoLanguageTag.
 */
using System.Collections.Immutable;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;

namespace FenriVo.SmartClient.Shared.Logic.Localization;

public interface ILocalizationProvider
{
    IImmutableList<IsoLanguageTag> Languages { get; }
}
