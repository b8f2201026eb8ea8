/*
 * Describes a print job: its identity, printer and job URIs, state, optional document,
 * job-template settings and status timestamps. It also defines operations to remove the job,
 * attach a document, submit it asynchronously and change its state. It has every read-only member
 * of IJobModel, adding JobUri, HasDocument and the mutating methods.
 */
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Logic.Printers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenriVo.Ipp.Logic.Jobs
{
    public interface IJob
    {
        JobId Id { get; }

        PrinterUri PrinterUri { get; }

        JobUri JobUri { get; }

        JobState State { get; }

        bool HasDocument { get; }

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

        /// <summary>
        /// Nullable, unlike TimeAtCreation, so a job can report that it has no processing or
        /// completion time yet.
        /// </summary>
        DateTime? TimeAtProcessing { get; }

        DateTime? TimeAtCompleted { get; }

        string[] StateReasons { get; }

        void Remove();

        void AddDocument(NameWithLanguageValue documentName, Document document);

        Task SubmitAsync();

        void UpdateState(JobState state);
    }
}
