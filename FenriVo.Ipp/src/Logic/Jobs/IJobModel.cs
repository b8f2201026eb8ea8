/*
 * Describes a read-only view of a print job: its identity, target printer, state, document,
 * template settings and status timestamps. It has the same-named members as IJob, minus JobUri,
 * HasDocument and every method. It therefore offers no operation that changes a job.
 */
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Logic.Printers;
using System;
using System.Collections.Generic;

namespace FenriVo.Ipp.Logic.Jobs
{
    public interface IJobModel
    {
        JobId Id { get; }

        PrinterUri PrinterUri { get; }

        JobState State { get; }

        Document Document { get; }

        // Job Template
        NameWithLanguageValue RequestingUser { get; }

        NameWithLanguageValue JobName { get; }

        DuplexMode DuplexMode { get; }

        IReadOnlyCollection<Finishing> FinishingOptions { get; }

        int NumberOfCopies { get; }

        OrientationRequested Orientation { get; }

        MediaSource MediaSource { get; }

        ColorMode ColorMode { get; }

        PrintScaling Scaling { get; }

        PrintQuality PrintQuality { get; }

        // Job Status
        DateTime TimeAtCreation { get; }

        DateTime? TimeAtProcessing { get; }

        DateTime? TimeAtCompleted { get; }

        string[] StateReasons { get; }
    }
}
