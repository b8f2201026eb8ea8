/*
 * Fetches the localized help links from the public resources catalog on the configured domain and
 * caches them. FindResourceCatalogAsync delegates to TryGetResourceCatalogInternalAsync. That
 * method asks GetHelpIetfLanguageTagsAsync for the supported help languages, picks the user's best
 * match or falls back to "en", then requests the catalog for that language. Failures other than
 * cancellation are logged and produce null. Null is not cached, so the next call tries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.Internal;
using FenriVo.SmartClient.Shared.Logic.Localization;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.ResourceCatalog.Internal;

internal sealed class ResourceCatalogService : IResourceCatalogService
{
    /// <summary>
    /// Empty header set and 10-second timeout shared by both requests.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> DefaultHeaders = new Dictionary<string, string>();
    private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    private readonly ILocalizationProvider localizationProvider;
    private readonly IHttpService httpService;
    private readonly IPeerConfiguration peerConfiguration;
    private readonly ILogger logger;

    private IResourceCatalog catalog;

    public ResourceCatalogService(
        ILocalizationProvider localizationProvider,
        IHttpService httpService,
        IPeerConfiguration peerConfiguration,
        ILogger logger)
    {
        localizationProvider.ThrowIfNull(nameof(localizationProvider));
        httpService.ThrowIfNull(nameof(httpService));
        peerConfiguration.ThrowIfNull(nameof(peerConfiguration));
        logger.ThrowIfNull(nameof(logger));

        this.localizationProvider = localizationProvider;
        this.httpService = httpService;
        this.peerConfiguration = peerConfiguration;
        this.logger = logger;
    }

    public async Task<IResourceCatalog> FindResourceCatalogAsync(CancellationToken cancellationToken)
    {
        // Only a non-null catalog is kept. After a failed fetch the field stays null, and the next
        // call fetches again.
        catalog ??= await TryGetResourceCatalogInternalAsync(cancellationToken);
        return catalog;
    }

    private async Task<IResourceCatalog> TryGetResourceCatalogInternalAsync(CancellationToken cancellationToken)
    {
        // Set before the try so the "en" fallback still holds if the language request throws.
        var chosenLanguage = new IsoLanguageTag("en");

        try
        {
            // Languages is walked in the provider's order and matched with IsoLanguageTag
            // equality, which is exact. For example, preferences de-CH then fr against supported
            // en and fr give fr. Preference de-CH against supported de finds nothing and keeps en.
            var helpLanguageTags = await GetHelpIetfLanguageTagsAsync(cancellationToken);

            // take the first preferred language that appears in the language support list, default is "en"
            chosenLanguage =
                localizationProvider.Languages.FirstOrDefault(preferredLanguageTag => helpLanguageTags.Contains(preferredLanguageTag)) ??
                chosenLanguage; // already "en" from initialization
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            // Any failure except cancellation leaves en in place, including a blank tag in the
            // response. Cancellation reaches the caller.
            logger.Error(exception, $"Unable to get language (error: '{exception}'), defaulting to {chosenLanguage.Value}");
        }

        var resourceCatalogUrl = new Uri(
            "https://" + peerConfiguration.UniFlowOnlineDomainName +
            "/publicapi/resourcescatalog/" + chosenLanguage.Value);

        try
        {
            var partialResourceCatalog = await httpService.GetAsync<PartialResourceCatalog>(
                resourceCatalogUrl,
                MediaTypeConfigurations.JsonMediaTypeConfiguration,
                DefaultHeaders,
                DefaultTimeout,
                cancellationToken);

            // new Uri throws on a relative or malformed link. That exception is caught below like
            // a failed request, so the method returns null rather than a partial catalog.
            return new ResourceCatalog
            {
                HelpLanguage = chosenLanguage,
                HelpLink = new Uri(partialResourceCatalog.HelpResources.SmartClientForMacHelp),
                OfflineModeHelpLink = new Uri(partialResourceCatalog.HelpResources.SmartClientForMacOfflineModeHelp)
            };
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            logger.Error(exception, $"Unable to retrieve resources catalog: {exception.Message}");
            return null;
        }
    }

    private async Task<IReadOnlyList<IsoLanguageTag>> GetHelpIetfLanguageTagsAsync(CancellationToken cancellationToken)
    {
        var languagesUrl = new Uri("https://" + peerConfiguration.UniFlowOnlineDomainName + "/publicapi/resourcescatalog/languages");

        try
        {
            var partialLanguages = await httpService.GetAsync<PartialSupportedLanguages>(
                languagesUrl,
                MediaTypeConfigurations.JsonMediaTypeConfiguration,
                DefaultHeaders,
                DefaultTimeout,
                cancellationToken);

            // Each tag is wrapped in IsoLanguageTag, whose constructor throws on blank entries.
            // ToArray forces that conversion inside the try, so such an error is logged too.
            return partialLanguages.SupportedHelpIetfLanguageTags.Select(tag => new IsoLanguageTag(tag)).ToArray();
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            logger.Error(exception, $"unable to retrieve languages: {exception.Message}");
            // Rethrown so the caller falls back to en; this method never returns a partial list.
            throw;
        }
    }
}
