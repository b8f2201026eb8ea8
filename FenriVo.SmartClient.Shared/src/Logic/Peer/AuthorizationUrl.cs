/*
 * Wraps a Uri as a distinct authorization URL type through StrongReferenceType.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Peer;

public sealed class AuthorizationUrl : StrongReferenceType<Uri>
{
    public AuthorizationUrl(Uri value)
        : base(value)
    {

    }
}
