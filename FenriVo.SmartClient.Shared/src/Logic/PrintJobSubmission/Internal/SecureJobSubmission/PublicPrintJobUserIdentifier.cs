/*
 * Typed wrapper that hands a public print user's identifier string to its base type.
 */
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Internal.SecureJobSubmission;

public sealed class PublicPrintJobUserIdentifier : StrongReferenceType<string>
{
    public PublicPrintJobUserIdentifier(string value) : base(value)
    {
    }
}
