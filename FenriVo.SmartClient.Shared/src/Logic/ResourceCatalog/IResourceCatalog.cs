using System;
using FenriVo.SmartClient.Shared.Logic.Peer;

namespace FenriVo.SmartClient.Shared.Logic.ResourceCatalog;

/// <summary>
/// A sub set of a resource catalog.
/// </summary>
public interface IResourceCatalog
{
    /// <summary>
    /// Language and links used to open the help pages, including the page shown in offline mode.
    /// </summary>
    IsoLanguageTag HelpLanguage { get; }
    Uri HelpLink { get; }
    Uri OfflineModeHelpLink { get; }

}
