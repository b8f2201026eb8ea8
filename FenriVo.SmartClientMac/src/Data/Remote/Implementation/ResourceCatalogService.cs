/*
 * Resolves the URL of the Mac client's online help from a resources catalog on the configured
 * domain. GetHelpLinkAsync asks GetHelpIetfLanguageTagsAsync which languages the help exists in,
 * picks the caller's first preferred tag found there or keeps "en", then fetches that language's
 * catalog and reads the help link from it. Both requests use the injected HTTP service with an
 * empty header set and a 10 second timeout. Cancellation propagates; other failures are logged, a
 * language failure falls back to English and a catalog failure yields null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Newtonsoft.Json;
using NLog;
using FenriVo.SmartClient.Data.Configuration;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Infrastructure.System;
using FenriVo.SmartClientMac.Data.Remote.Abstraction;
using FenriVo.SmartClientMac.Data.Remote.Model;
using FenriVo.SmartClient.Data.Remote.Abstraction;

namespace FenriVo.SmartClientMac.Data.Remote.Implementation
{
    internal sealed class ResourceCatalogService : IResourceCatalogService
    {
        private static readonly IReadOnlyDictionary<string, string> DefaultHeaders =
            new Dictionary<string, string>();

        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

        [NotNull]
        private readonly IHttpService httpService;

        [NotNull]
        private readonly IPeerConfiguration peerConfiguration;

        [NotNull]
        private readonly ILogger logger;

        public ResourceCatalogService(
            [NotNull] IHttpService httpService,
            [NotNull] IPeerConfiguration peerConfiguration,
            [NotNull] ILogger logger)
        {
            httpService.ThrowIfNull(nameof(httpService));
            peerConfiguration.ThrowIfNull(nameof(peerConfiguration));
            logger.ThrowIfNull(nameof(logger));
            this.httpService = httpService;
            this.peerConfiguration = peerConfiguration;
            this.logger = logger;
        }

        /// <summary>
        /// Returns the help URL for the chosen language, or null when the catalog cannot be fetched
        /// or parsed. Example: preferred [de, fr] against help languages [en, fr] gives fr, so the
        /// catalog comes from .../resourcescatalog/fr; with no overlap it comes from .../en.
        /// </summary>
        public async Task<Uri> GetHelpLinkAsync(
            IReadOnlyList<IsoLanguageTag> preferredLanguageTags,
            CancellationToken cancellationToken)
        {
            preferredLanguageTags.ThrowIfNull(nameof(preferredLanguageTags));

            IsoLanguageTag chosenLanguage = new IsoLanguageTag("en");

            try
            {
                IReadOnlyList<IsoLanguageTag> helpLanguageTags =
                    await GetHelpIetfLanguageTagsAsync(cancellationToken);

                // The order of preferredLanguageTags decides the winner, Contains matches by
                // IsoLanguageTag equality, and when nothing matches FirstOrDefault yields null so
                // the "en" default is kept.
                chosenLanguage = preferredLanguageTags.FirstOrDefault(preferredLanguageTag =>
                    {
                        return helpLanguageTags.Contains(preferredLanguageTag);
                    }) ??
                    chosenLanguage;
            }
            catch (Exception error) when (!(error is OperationCanceledException))
            {
                // Any failure other than cancellation ends here with chosenLanguage still "en", so
                // the catalog is still requested.
                logger.Error($"Unable to get language (error: '{error}'), defaulting to {chosenLanguage.Value}");
            }

            Uri uri =
                new Uri(
                    $"https://{peerConfiguration.UniFlowOnlineDomainName}/publicapi/resourcescatalog/{chosenLanguage.Value}");

            try
            {
                using (var httpResponseMessage = await httpService.GetAsync(uri, DefaultHeaders, DefaultTimeout, cancellationToken))
                using (Stream stream = await httpResponseMessage.Content.ReadAsStreamAsync())
                using (StreamReader reader = new StreamReader(stream))
                using (JsonReader jsonReader = new JsonTextReader(reader))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // Required.Always on the model makes a body lacking HelpResources or
                    // SmartClientForMacHelp throw, and the catch below turns that, or a link that
                    // is not a valid absolute URI, into a null result.
                    PartialResourceCatalog catalog = serializer.Deserialize<PartialResourceCatalog>(jsonReader);
                    return new Uri(catalog.HelpResources.SmartClientForMacHelp);
                }
            }
            catch (Exception error) when (!(error is OperationCanceledException))
            {
                logger.Error(error, $"Unable to retrieve help link: {error.Message}");
                return null;
            }
        }

        /// <summary>
        /// Downloads the languages the help exists in as IsoLanguageTag values. It logs and then
        /// rethrows instead of swallowing errors, leaving the fallback decision to
        /// GetHelpLinkAsync.
        /// </summary>
        private async Task<IReadOnlyList<IsoLanguageTag>> GetHelpIetfLanguageTagsAsync(
            CancellationToken cancellationToken)
        {
            Uri url =
                new Uri(
                    $"https://{peerConfiguration.UniFlowOnlineDomainName}/publicapi/resourcescatalog/languages");

            try
            {
                using (var httpResponseMessage = await httpService.GetAsync(url, DefaultHeaders, DefaultTimeout, cancellationToken))
                using (Stream stream = await httpResponseMessage.Content.ReadAsStreamAsync())
                using (StreamReader reader = new StreamReader(stream))
                using (JsonReader jsonReader = new JsonTextReader(reader))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    PartialSupportedLanguages languages =
                        serializer.Deserialize<PartialSupportedLanguages>(jsonReader);

                    return
                        languages
                            .SupportedHelpIetfLanguageTags
                            .Select(tag => new IsoLanguageTag(tag))
                            .ToArray();
                }
            }
            catch (Exception error) when (!(error is OperationCanceledException))
            {
                logger.Error(error, $"unable to retrieve languages: {error.Message}");
                throw;
            }
        }
    }
}
