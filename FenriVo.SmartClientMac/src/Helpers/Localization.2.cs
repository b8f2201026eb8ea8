/*
 * Chooses the UI culture and the language list from the macOS preferred languages. Apply lets
 * Resources pick the best-fit culture and applies it, while GetIsoLanguageTags reduces each entry
 * to its primary tag and appends English.
 */
using Foundation;
using System.Collections.Immutable;
using System.Linq;
using FenriVo.SmartClient.Shared;
using FenriVo.SmartClient.Shared.Logic.ResourceCatalog;
using FenriVo.Utility.Globalization;
using FenriVo.Utility.Linq;

namespace FenriVo.SmartClientMac.Helpers;

public static class Localization
{
    public static void Apply()
    {
        var bestFitCulture = Resources.GetBestFitCulture(NSLocale.PreferredLanguages);
        CultureInfoExtensions.Apply<Resources>(bestFitCulture);
    }

    public static IImmutableList<IsoLanguageTag> GetIsoLanguageTags()
    {
        var preferredLanguages = NSLocale.PreferredLanguages.ToList();

        // Example: ["de-CH", "fr-FR"] gives de, fr, then en. With no preferred languages, the
        // current culture's two-letter name is used instead. Distinct relies on IsoLanguageTag
        // equality to drop repeats.
        var isoLanguageTags = preferredLanguages.Count > 0
            ? preferredLanguages.Select(preferredLanguage => new IsoLanguageTag(preferredLanguage.Split('-')[0]))
            : (IEnumerable<IsoLanguageTag>) [new IsoLanguageTag(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName)];
        
        return isoLanguageTags.Concat(new IsoLanguageTag("en"))
            .Distinct()
            .ToImmutableArray();
    }
}
