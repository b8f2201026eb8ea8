/*
 * Holds one immutable snapshot of a job: every value arrives through the constructor and is
 * exposed through get-only properties. Job replaces its snapshot through the repository instead of
 * changing it, so each state or document change yields a new JobModel. The constructor copies its
 * arguments without checks, so null values or a non-positive number of copies pass straight
 * through.
 */
using System;
using System.Collections.Generic;
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Logic.Printers;

namespace FenriVo.Ipp.Logic.Jobs.Internal
{
    public sealed class JobModel : IJobModel
    {
        public JobModel(
            JobId jobId,
            CharsetValue charset,
            NaturalLanguageValue naturalLanguage,
            PrinterUri printerUri,
            NameWithLanguageValue requestingUserName,
            NameWithLanguageValue jobName,
            bool ippAttributeFidelity,
            JobState state,
            IReadOnlyCollection<Finishing> finishingOptions,
            int numberOfCopies,
            OrientationRequested orientation,
            MediaSource mediaSource,
            DuplexMode duplexMode,
            PrintQuality printQuality,
            ColorMode colorMode,
            PrintScaling scaling,
            Document document,
            NameWithLanguageValue documentName,
            DateTime timeAtCreation,
            DateTime? timeAtProcessing,
            DateTime? timeAtCompleted)
        {
            this.Id = jobId;
            this.State = state;
            // State reasons are always reset to the single value none, whatever state is passed,
            // so every new snapshot starts without reasons.
            this.StateReasons = new[] { "none" };
            this.RequestingUser = requestingUserName;
            this.JobName = jobName;
            this.Charset = charset;
            this.IppAttributeFidelity = ippAttributeFidelity;
            this.NaturalLanguage = naturalLanguage;
            this.PrinterUri = printerUri;
            // Stamped with local time at construction, so it records when this snapshot was made,
            // not when the job was created; TimeAtCreation carries that.
            this.LastChange = DateTime.Now;
            // The collection reference is stored as given, not copied.
            this.FinishingOptions = finishingOptions;
            this.NumberOfCopies = numberOfCopies;
            this.Orientation = orientation;
            this.MediaSource = mediaSource;
            this.DuplexMode = duplexMode;
            this.PrintQuality = printQuality;
            this.ColorMode = colorMode;
            this.Scaling = scaling;
            this.Document = document;
            this.DocumentName = documentName;
            this.TimeAtCreation = timeAtCreation;
            this.TimeAtProcessing = timeAtProcessing;
            this.TimeAtCompleted = timeAtCompleted;
        }

        public NameWithLanguageValue JobName { get; }

        public JobId Id { get; }

        public JobState State { get; }

        public IReadOnlyCollection<Finishing> FinishingOptions { get; }

        public int NumberOfCopies { get; }

        public OrientationRequested Orientation { get; }

        public MediaSource MediaSource { get; }

        public DuplexMode DuplexMode { get; }

        public PrintQuality PrintQuality { get; }

        public DateTime TimeAtCreation { get; }

        /// <summary>
        /// Nullable, unlike TimeAtCreation, so a snapshot can exist without processing or
        /// completion times.
        /// </summary>
        public DateTime? TimeAtProcessing { get; }

        public DateTime? TimeAtCompleted { get; }

        public string[] StateReasons { get; }

        public ColorMode ColorMode { get; }

        public PrintScaling Scaling { get; }

        /// <summary>
        /// May be null; Job.HasDocument tests for that.
        /// </summary>
        public Document Document { get; }

        public NameWithLanguageValue RequestingUser { get; }

        public bool IppAttributeFidelity { get; }

        public PrinterUri PrinterUri { get; }

        public NaturalLanguageValue NaturalLanguage { get; }

        public CharsetValue Charset { get; }

        public NameWithLanguageValue DocumentName { get; }

        /// <summary>
        /// Internal, so only code in this assembly can read it.
        /// </summary>
        internal DateTime LastChange { get; }
    }
}
