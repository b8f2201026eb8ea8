/*
 * Picks UI languages from the macOS preferred-language list. Apply sets the shared Resources
 * culture to the best fit for that list. GetIsoLanguageTags turns the same list into primary
 * language tags, with English appended as the final fallback.
 */
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;

namespace FenriVo.SmartClientMac.Helpers;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Foundation;
using FenriVo.Utility.Globalization;
using FenriVo.Utility.Linq;

public static class Localization
{
    public static void Apply()
    {
        var preferredLanguages = NSLocale.PreferredLanguages;
        var culture = FenriVo.SmartClient.Shared.Resources.GetBestFitCulture(preferredLanguages);
        culture.Apply<FenriVo.SmartClient.Shared.Resources>();
    }
        
    public static IImmutableList<IsoLanguageTag> GetIsoLanguageTags()
    {
        var preferredLanguages = new List<string?>(NSLocale.PreferredLanguages);
        // Only the part before the first '-' is kept, so 'de-CH' becomes 'de'. When the system
        // lists no preferred languages, the current culture's two-letter name is used instead.
        IEnumerable<IsoLanguageTag> languageTagCandidates = preferredLanguages.Count != 0
            ? preferredLanguages.Select(preferredLanguage => new IsoLanguageTag(preferredLanguage.Split('-')[0]))
            : new[] { new IsoLanguageTag(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName) };

        return languageTagCandidates
            .Concat(new IsoLanguageTag("en"))
            .Distinct()
            .ToImmutableArray();
    }
}
