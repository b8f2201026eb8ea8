/*
 * Medium used as a selection criterion; its orientation may be Default, encoded as zero, besides
 * short or long edge feed, and the class is open to subclassing.
 */
using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

internal class MediumCriterion(MediumBase.MediumId mediumId, MediumBase.Size size, MediumCriterion.Orientation orientation)
    : MediumBase(mediumId, size, (byte)orientation)
{
    public enum Orientation
    {
#pragma warning disable CA1720 // Enum member names should not contain type names
        Default = 0x00,
        ShortEdgeFeed = 0x01,
        LongEdgeFeed = 0x02
#pragma warning restore CA1720 // Enum member names should not contain type names
    }
}
