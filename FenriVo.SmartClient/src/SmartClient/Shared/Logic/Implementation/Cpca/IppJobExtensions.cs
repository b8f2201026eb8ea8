/*
 * Builds the immutable Cpca job information from an IPP job. It reads the requesting user and job
 * name as plain text and reduces the colour mode to a single monochrome flag. Three local
 * functions map the IPP duplex mode and the finishing options onto the Cpca duplex, stapling and
 * hole-punch values, and all of it goes to one constructor call.
 */
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Logic.Abstraction;
using FenriVo.SmartClient.Logic.Immutable.Cpca;
using FenriVo.SmartClient.Logic.Implementation.Cpca;
using System.Collections.Generic;
using System.Linq;

namespace SmartClient.Shared.Logic.Implementation.Cpca
{
    internal static class IppJobExtensions
    {
        internal static ICpcaJobInformation CreateJobInformation(this IJob ippJob)
        {
            string requestingUser = ippJob.RequestingUser.Value.WithoutLanguage;
            // Monochrome and AutoMonochrome both count as monochrome; every other colour mode
            // yields false.
            bool isMonochrome = ippJob.ColorMode == ColorMode.Monochrome
                || ippJob.ColorMode == ColorMode.AutoMonochrome;

            // LongEdge and ShortEdge map to the Cpca values of the same name; any other IPP duplex
            // value becomes None.
            FenriVo.SmartClient.Logic.Immutable.Cpca.DuplexMode MapDuplex(FenriVo.Ipp.Codec.Attributes.Types.DuplexMode mode)
            {
                if (mode == FenriVo.Ipp.Codec.Attributes.Types.DuplexMode.LongEdge)
                {
                    return FenriVo.SmartClient.Logic.Immutable.Cpca.DuplexMode.LongEdge;
                }

                return ippJob.DuplexMode == FenriVo.Ipp.Codec.Attributes.Types.DuplexMode.ShortEdge
                    ? FenriVo.SmartClient.Logic.Immutable.Cpca.DuplexMode.ShortEdge
                    : FenriVo.SmartClient.Logic.Immutable.Cpca.DuplexMode.None;
            }

            // The checks run in a fixed order and the first match wins. For example, a job
            // carrying both StapleBottomLeft and StapleDualTop maps to BottomLeft, so reordering
            // the checks changes the result for such jobs.
            Stapling MapStapling(IReadOnlyCollection<Finishing> finishings)
            {
                if (finishings.Contains(Finishing.StapleTopLeft))
                {
                    return Stapling.TopLeft;
                }

                if (finishings.Contains(Finishing.StapleBottomLeft))
                {
                    return Stapling.BottomLeft;
                }

                if (finishings.Contains(Finishing.StapleTopRight))
                {
                    return Stapling.TopRight;
                }

                if (finishings.Contains(Finishing.StapleBottomRight))
                {
                    return Stapling.BottomRight;
                }

                if (finishings.Contains(Finishing.StapleDualLeft))
                {
                    return Stapling.DualLeft;
                }

                if (finishings.Contains(Finishing.StapleDualTop))
                {
                    return Stapling.DualTop;
                }

                if (finishings.Contains(Finishing.SaddleStitch))
                {
                    return Stapling.DualSaddle;
                }

                // A plain Staple with no position becomes top left. It is checked last, so any
                // explicit staple position or SaddleStitch takes precedence.
                if (finishings.Contains(Finishing.Staple))
                {
                    return Stapling.TopLeft;
                }

                return Stapling.None;
            }

            // Returns null when no listed punch finishing is present, so the job gets no hole
            // punch rather than a default one.
            HolePunch? MapPunch(IReadOnlyCollection<Finishing> finishings)
            {
                // A generic Punch is treated the same as a dual punch on the left.
                if (finishings.Contains(Finishing.Punch)
                    || finishings.Contains(Finishing.PunchDualLeft))
                {
                    return new HolePunch(HoleType.Dual, HolePosition.Left);
                }

                if (finishings.Contains(Finishing.PunchTripleLeft))
                {
                    return new HolePunch(HoleType.Triple, HolePosition.Left);
                }

                if (finishings.Contains(Finishing.PunchQuadLeft))
                {
                    return new HolePunch(HoleType.QuadFrench, HolePosition.Left);
                }

                return null;
            }

            // The copy count is narrowed to ushort for the constructor.
            return new CpcaJobInformation(
                requestingUser,
                ippJob.JobName.Value.WithoutLanguage,
                isMonochrome,
                (ushort)ippJob.NumberOfCopies,
                MapDuplex(ippJob.DuplexMode),
                MapStapling(ippJob.FinishingOptions),
                MapPunch(ippJob.FinishingOptions));
        }
    }
}
