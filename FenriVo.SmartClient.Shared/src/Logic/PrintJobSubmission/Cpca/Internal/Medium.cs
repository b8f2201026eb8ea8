/*
 * Medium whose orientation is one of the three feed values below, stored as its byte in the
 * MediumBase encoding; unlike MediumCriterion it offers Unknown rather than Default.
 */
using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

internal sealed class Medium(MediumBase.MediumId mediumId, MediumBase.Size size, Medium.Orientation orientation)
    : MediumBase(mediumId, size, (byte)orientation)
{
    public enum Orientation
    {
#pragma warning disable CA1720 // Enum member names should not contain type names
        ShortEdgeFeed = 1,
        LongEdgeFeed = 2,
        Unknown = 3
#pragma warning restore CA1720 // Enum member names should not contain type names
    }
}
