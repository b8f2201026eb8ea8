/*
 * Builds the CPCA job description for an IPP job. The one extension method copies owner, name,
 * copies and color mode from the job, while three local helpers turn its IPP duplex and finishing
 * values into CPCA duplex, stapling and hole-punch settings. A caller's user id replaces the job's
 * owner, and a box number is passed straight through.
 */
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;
internal static class IppJobExtensions
{
    internal static ICpcaJobInformation CreateCpcaJobInformation(this IJob ippJob, Guid? userId = null, ushort? boxNumber = null)
    {
        // Any duplex value other than long or short edge, such as one-sided, gives None; the
        // short-edge test reads the job's own mode, which is also the argument passed in below.
        DuplexMode MapDuplex(Ipp.Codec.Attributes.Types.DuplexMode mode)
        {
            if (mode == Ipp.Codec.Attributes.Types.DuplexMode.LongEdge)
                return DuplexMode.LongEdge;

            if (ippJob.DuplexMode == Ipp.Codec.Attributes.Types.DuplexMode.ShortEdge)
                return DuplexMode.ShortEdge;

            return DuplexMode.None;
        }

        // The first match wins, so a job with both top-left and bottom-right staples gets TopLeft;
        // a bare Staple also gives TopLeft.
        Stapling MapStapling(IReadOnlyCollection<Finishing> finishingOptions)
        {
            // Order important, because some options contain others
            if (finishingOptions.Contains(Finishing.StapleTopLeft))
                return Stapling.TopLeft;
            if (finishingOptions.Contains(Finishing.StapleBottomLeft))
                return Stapling.BottomLeft;
            if (finishingOptions.Contains(Finishing.StapleTopRight))
                return Stapling.TopRight;
            if (finishingOptions.Contains(Finishing.StapleBottomRight))
                return Stapling.BottomRight;
            if (finishingOptions.Contains(Finishing.StapleDualLeft))
                return Stapling.DualLeft;
            if (finishingOptions.Contains(Finishing.StapleDualTop))
                return Stapling.DualTop;
            if (finishingOptions.Contains(Finishing.SaddleStitch))
                return Stapling.DualSaddle;
            if (finishingOptions.Contains(Finishing.Staple))
                return Stapling.TopLeft;
            return Stapling.None;
        }

        // Null means no punch option was found; a plain Punch is treated like PunchDualLeft, two
        // holes on the left.
        HolePunch? MapPunch(IReadOnlyCollection<Finishing> finishingOptions)
        {
            // Order important, because some options contain others
            if (finishingOptions.Contains(Finishing.Punch))
                return new HolePunch(HoleType.Dual, HolePosition.Left);
            if (finishingOptions.Contains(Finishing.PunchDualLeft))
                return new HolePunch(HoleType.Dual, HolePosition.Left);
            if (finishingOptions.Contains(Finishing.PunchTripleLeft))
                return new HolePunch(HoleType.Triple, HolePosition.Left);
            if (finishingOptions.Contains(Finishing.PunchQuadLeft))
                return new HolePunch(HoleType.QuadFrench, HolePosition.Left);
            return null;
        }

        ippJob.ThrowIfNull(nameof(ippJob));

        var monochrome = ippJob.ColorMode == ColorMode.Monochrome ||
                        ippJob.ColorMode == ColorMode.AutoMonochrome;
        // A given user id is written in N format, 32 hex digits with no hyphens; otherwise the IPP
        // requesting user is used without its language tag.
        var jobOwner = userId?.ToString("N") ?? ippJob.RequestingUser.Value.WithoutLanguage;

        return new CpcaJobInformation(
            jobOwner,
            ippJob.JobName.Value.WithoutLanguage,
            boxNumber,
            monochrome,
            (ushort)ippJob.NumberOfCopies,
            MapDuplex(ippJob.DuplexMode),
            MapStapling(ippJob.FinishingOptions),
            MapPunch(ippJob.FinishingOptions));
    }
}
