/*
 * Staple field in the low three bits, holding values 0 to 7. It overlaps no duplex, punch or color
 * bits, so StaplingLeftUpper ORed with DuplexLongEdge gives 1 | 8 = 9.
 */
using System.Diagnostics.CodeAnalysis;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Finishings;

#pragma warning disable CS1591
[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum StapleFinishingCode : ulong
{
    NoStapling = 0,
    StaplingLeftUpper = (ulong) 1,
    StaplingLeftLower = (ulong) 2,
    StaplingRightUpper = (ulong) 3,
    StaplingRightLower = (ulong) 4,
    SaddleStitch = (ulong) 5,
    StaplingDoubleLeft = (ulong) 6,
    StaplingDoubleTop = (ulong) 7
}
#pragma warning restore CS1591
