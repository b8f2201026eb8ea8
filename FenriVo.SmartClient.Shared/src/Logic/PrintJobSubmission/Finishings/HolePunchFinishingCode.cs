/*
 * Hole-punch field in bits 5 to 7 of a ulong, holding values 0 to 7 shifted left by 5. For
 * example, TwoHolePunch is 64 and E0_Reserved_Punch is 224, just above the duplex bits.
 */
using System.Diagnostics.CodeAnalysis;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Finishings;

#pragma warning disable CS1591
[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum HolePunchFinishingCode : ulong
{
    NoHolePunch = 0,
    OneHolePunch = (ulong) 1 << 5,
    TwoHolePunch = (ulong) 2 << 5,
    ThreeHolePunch = (ulong) 3 << 5,
    FourHolePunch = (ulong) 4 << 5,
    ProfessionalPunch = (ulong) 5 << 5,
    C0_Reserved_Punch = (ulong) 6 << 5,
    E0_Reserved_Punch = (ulong) 7 << 5
}
#pragma warning restore CS1591
