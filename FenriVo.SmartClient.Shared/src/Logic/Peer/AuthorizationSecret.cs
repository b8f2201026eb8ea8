/*
 * Wraps a string as a distinct authorization secret type through StrongReferenceType.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Peer;

public sealed class AuthorizationSecret : StrongReferenceType<string>
{
    public AuthorizationSecret(string value) : base(value)
    {
    }
}
