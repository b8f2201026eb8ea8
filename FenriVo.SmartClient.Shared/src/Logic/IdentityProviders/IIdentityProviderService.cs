/*
 * Looks up a public sign-up URI and yields null if there is none.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenriVo.SmartClient.Shared.Logic.IdentityProviders;

public interface IIdentityProviderService
{
    Task<Uri?> FindPublicSignUpUriAsync(CancellationToken cancellationToken);
}
