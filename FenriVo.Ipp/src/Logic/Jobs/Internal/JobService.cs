/*
 * Creates and looks up print jobs by passing data to a JobRepository and wrapping each stored
 * model in a new Job, which gets the same repository and submission service. Each read builds
 * fresh wrappers over a snapshot of the stored models.
 */
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Logic.Printers;
using System.Collections.Generic;
using System.Linq;

namespace FenriVo.Ipp.Logic.Jobs.Internal
{
    /**
     * A simple implementation of <see cref="IJobService"/>.
     */
    public sealed class JobService : IJobService
    {
        private readonly ISubmissionService submissionService;
        /// <summary>
        /// JobRepository keeps its jobs in a static dictionary, so every JobService instance reads
        /// and writes the same set of jobs.
        /// </summary>
        private readonly IJobRepository repository = new JobRepository();
        public JobService(ISubmissionService submissionService) => this.submissionService = submissionService;

        public IJob Create(CharsetValue charset,
                           NaturalLanguageValue naturalLanguage,
                           PrinterUri printerUri,
                           NameWithLanguageValue requestingUserName,
                           NameWithLanguageValue jobName,
                           bool ippAttributeFidelity,
                           IReadOnlyCollection<Finishing> finishingOptions,
                           int numberOfCopies,
                           OrientationRequested orientation,
                           MediaSource mediaSource,
                           DuplexMode duplexMode,
                           PrintQuality printQuality,
                           ColorMode colorMode,
                           PrintScaling scaling,
                           IPrinter printer)
        {
            // A missing user or job name becomes an English "anonymous" or "unnamed-job" value,
            // and other missing settings take the printer's defaults. Because ?? only evaluates
            // its right side on null, printer is dereferenced only when one of those six settings
            // is null.
            var job = repository.Create(charset,
                                        naturalLanguage,
                                        printerUri,
                                        requestingUserName ?? new NameWithLanguageValue(new StringWithLanguage("en", "anonymous")),
                                        jobName ?? new NameWithLanguageValue(new StringWithLanguage("en", "unnamed-job")),
                                        ippAttributeFidelity,
                                        finishingOptions ?? printer.DefaultFinishings,
                                        numberOfCopies,
                                        orientation ?? printer.DefaultOrientation,
                                        mediaSource ?? printer.DefaultMediaSource,
                                        duplexMode ?? printer.DefaultDuplexMode,
                                        printQuality ?? printer.DefaultPrintQuality,
                                        colorMode ?? printer.DefaultColorMode,
                                        scaling ?? printer.DefaultScaling);
            return new Job(job, repository, submissionService);
        }

        /// <summary>
        /// The list reflects the repository at call time; jobs added or removed later do not change
        /// it.
        /// </summary>
        public List<IJob> ReadAll() => repository.ReadAllJobs().Select(jobModel => new Job(jobModel, repository, submissionService)).ToList<IJob>();

        /// <summary>
        /// Loads every job and then filters them, so the cost grows with the total job count rather
        /// than with one printer's jobs.
        /// </summary>
        public List<IJob> ReadByPrinterUri(PrinterUri printerUri) => ReadAll().Where(job => job.PrinterUri.Equals(printerUri)).ToList();

        public IJob ReadById(JobId id)
        {
            var jobModel = repository.ReadById(id);
            // An unknown id gives null instead of throwing.
            return jobModel == null ? null : new Job(jobModel, repository, submissionService);
        }

        /// <summary>
        /// Returns null when no job matches.
        /// </summary>
        public IJob ReadByJobUri(JobUri jobUri) => ReadAll().FirstOrDefault(job => job.JobUri.Equals(jobUri));
    }
}
