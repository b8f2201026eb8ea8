/*
 * Result built by ResourceCatalogService: the chosen help language plus the online and
 * offline-mode help links, all required.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.ResourceCatalog.Internal;

internal sealed class ResourceCatalog : IResourceCatalog
{
    public required IsoLanguageTag HelpLanguage
    {
        get;
        init;
    }

    public required Uri HelpLink
    {
        get;
        init;
    }

    public required Uri OfflineModeHelpLink
    {
        get;
        init;
    }
}
