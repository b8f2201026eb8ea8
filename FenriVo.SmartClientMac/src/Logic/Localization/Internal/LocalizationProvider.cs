/*
 * Reports the languages the app offers, asking the helper for the ISO language tags again on every
 * read.
 */
using System.Collections.Immutable;
using FenriVo.SmartClient.Shared.Logic.Localization;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;

namespace FenriVo.SmartClientMac.Logic.Localization.Internal;

internal sealed class LocalizationProvider : ILocalizationProvider
{
  public IImmutableList<IsoLanguageTag> Languages => Helpers.Localization.GetIsoLanguageTags();
}
