/*
 * Contract for asynchronously resolving a help link Uri from an ordered list of preferred language
 * tags, cancellable by token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.SmartClient.Data.Configuration.Abstraction;

namespace FenriVo.SmartClientMac.Data.Remote.Abstraction
{
	public interface IResourceCatalogService
	{
		Task<Uri> GetHelpLinkAsync(IReadOnlyList<IsoLanguageTag> preferredLanguageTags, CancellationToken cancellationToken);
	}
}
