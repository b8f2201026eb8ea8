using System.Collections.Generic;
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Logic.Printers;

namespace FenriVo.Ipp.Logic.Jobs
{
    /// <summary>
    /// Storage contract for job models. Each update method takes the current model and returns one,
    /// so callers should keep using the returned model rather than the one they passed in.
    /// </summary>
    public interface IJobRepository
    {
        /// <summary>
        ///      Read all jobs.
        /// </summary>
        /// <returns><see cref="IReadOnlyCollection{IJobModel}"/></returns>
        IReadOnlyCollection<IJobModel> ReadAllJobs();

        /// <summary>
        ///     Create a new job.
        /// </summary>
        /// <returns><see cref="IJobModel"/></returns>
        IJobModel Create(CharsetValue charset, NaturalLanguageValue naturalLanguage, PrinterUri printerUri, NameWithLanguageValue requestingUserName, NameWithLanguageValue jobName, bool ippAttributeFidelity, IReadOnlyCollection<Finishing> finishingOptions, int numberOfCopies, OrientationRequested orientation, MediaSource mediaSource, DuplexMode duplexMode, PrintQuality printQuality, ColorMode colorMode, PrintScaling scaling);

        /// <summary>
        ///     Read a job by its id.
        /// </summary>
        /// <returns><see cref="IJobModel"/></returns>
        IJobModel ReadById(JobId id);

        /// <summary>
        ///     Remove a job.
        /// </summary>
        void Remove(IJobModel jobModel);
        
        /// <summary>
        ///     Update document on job.
        /// </summary>
        /// <returns><see cref="IJobModel"/></returns>
        IJobModel UpdateDocument(IJobModel jobModel, NameWithLanguageValue documentName, Document document);

        /// <summary>
        ///     Update the state of a job
        /// </summary>
        /// <returns><see cref="IJobModel"/></returns>
        IJobModel UpdateState(IJobModel jobModel, JobState state);
    }
}
