using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;
using FenriVo.Ipp.Logic.Printers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace FenriVo.Ipp.Logic.Jobs.Internal
{
    /**
     * A simple 'all-in-memory' implementation of <see cref="IJobRepository"/>.
     */
    public sealed class JobRepository : IJobRepository
    {
        /** Generates the ids of newly created jobs. */
        private static readonly Random RandomNumberGenerator = new Random();

        /** Stores/Holds the created jobs (in memory only). */
        private static readonly ConcurrentDictionary<JobId, JobModel> Jobs = new ConcurrentDictionary<JobId, JobModel>();

        /**
         * Reads all defined jobs.
         * @return All jobs known by the job repository (some of them could be in an illegal or unknown state)
         */
        public IReadOnlyCollection<IJobModel> ReadAllJobs() => Jobs.Values.ToList().AsReadOnly();

        /**
     * Creates a new job in the repository.
     * @param charset Charset of the following "NameWithLanguageValue" attributes
     * @param naturalLanguage Default Natural Language of the following "NameWithLanguageValue" attributes
     * @param printerUri Printer the job was added to
     * @param requestingUserName Name of the user that is responsible
     * @param jobName Human readable name of the created job
     * @param ippAttributeFidelity If all values will be met during the build and print process
     * @param finishingOptions Finishing options that will be applied while the job is printing
     * @param numberOfCopies Number of copies that should be printed from the job
     * @param orientation Print orientation either portrait or landscape
     * @param mediaSource Paper source that should be used while printing
     * @param duplexMode Duplex-Mode that should be used while printing
     * @param printQuality Print quality that should be used while printing
     * @param colorMode Color-Mode that should be used while printing
     * @param scaling Scaling that should be used while printing
     * @return Model of the created job
     * @see IJobRepository
     */
        public IJobModel Create(CharsetValue charset,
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
                                PrintScaling scaling)
        {
            // Random.Next() yields a non-negative int, so ids range from 0 up to int.MaxValue - 1.
            // Uniqueness is not checked here.
            JobId jobId;
            lock (RandomNumberGenerator) { jobId = new JobId(RandomNumberGenerator.Next()); }
            // A new job always starts Pending, with no document or document name. Its creation
            // time is in UTC and its processing and completion times are unset.
            var jobModel = new JobModel(jobId,
                                        charset,
                                        naturalLanguage,
                                        printerUri,
                                        requestingUserName,
                                        jobName,
                                        ippAttributeFidelity,
                                        JobState.Pending,
                                        finishingOptions,
                                        numberOfCopies,
                                        orientation,
                                        mediaSource,
                                        duplexMode,
                                        printQuality,
                                        colorMode,
                                        scaling,
                                        document: null,
                                        documentName: null,
                                        timeAtCreation: DateTime.UtcNow,
                                        timeAtProcessing: null,
                                        timeAtCompleted: null);
            // Both factories return the new model, so it is stored whether or not the id exists.
            // If a random id repeats, the earlier job under that id is replaced.
            Jobs.AddOrUpdate(key: jobId, addValueFactory: id => jobModel, updateValueFactory: (id, oldModel) => jobModel);
            return jobModel;
        }

        /**
         * Reads a job by given job id.
         * @param id Id of the job
         * @return If the job is known, it will be returned - otherwise null
         * @see JobId
         */
        public IJobModel ReadById(JobId id) => Jobs.TryGetValue(id, out JobModel job) ? job : null;

        /**
         * Removes a job.
         * @param jobModel Job that should be removed from the repository
         * @see IJobModel
         */
        public void Remove(IJobModel jobModel) => Jobs.TryRemove(jobModel.Id, out _);

        /**
         * Updates the document of the given job.
         * @param jobModel Job that should be updated
         * @param document Document that will be applied to the job
         * @param documentName Name of the printed document as it will be shown in UI and queues
         * @see IJobModel
         */
        public IJobModel UpdateDocument(IJobModel jobModel, NameWithLanguageValue documentName, Codec.Document document)
        {
            // Only the repository's own JobModel type is accepted, because the stored entry is
            // compared against this instance below. Any other IJobModel implementation throws an
            // ArgumentException with no message.
            if (jobModel is not JobModel model)
            {
                throw new ArgumentException();
            }

            // Models are never changed in place. A copy is built with every field carried over
            // except the document and its name.
            JobModel newModel = new JobModel(model.Id,
                                             model.Charset,
                                             model.NaturalLanguage,
                                             model.PrinterUri,
                                             model.RequestingUser,
                                             model.JobName,
                                             model.IppAttributeFidelity,
                                             model.State,
                                             model.FinishingOptions,
                                             model.NumberOfCopies,
                                             model.Orientation,
                                             model.MediaSource,
                                             model.DuplexMode,
                                             model.PrintQuality,
                                             model.ColorMode,
                                             model.Scaling,
                                             document,
                                             documentName,
                                             model.TimeAtCreation,
                                             model.TimeAtProcessing,
                                             model.TimeAtCompleted);
            // The swap only happens if the stored value still equals the model the caller passed
            // in. If another update replaced it first, that newer value stays, and the ignored
            // result hides this.
            Jobs.TryUpdate(jobModel.Id, newModel, model);
            // Returns what is stored now, which may not be newModel. If the job was removed in the
            // meantime, the indexer throws KeyNotFoundException.
            return Jobs[jobModel.Id];
        }

        /**
         * Updates the state of the given job.
         * @param jobModel Job that should be updated
         * @param state New state of the job (which will be deployed)
         * @see IJobModel
         */
        public IJobModel UpdateState(IJobModel jobModel, JobState state)
        {
            // Same rule as in UpdateDocument: only JobModel instances can be swapped against the
            // stored entry.
            if (jobModel is not JobModel model)
            {
                throw new ArgumentException();
            }

            // Builds a copy with the new state, keeping document, name and creation time from the
            // given model.
            JobModel newModel = new JobModel(model.Id,
                                             model.Charset,
                                             model.NaturalLanguage,
                                             model.PrinterUri,
                                             model.RequestingUser,
                                             model.JobName,
                                             model.IppAttributeFidelity,
                                             state,
                                             model.FinishingOptions,
                                             model.NumberOfCopies,
                                             model.Orientation,
                                             model.MediaSource,
                                             model.DuplexMode,
                                             model.PrintQuality,
                                             model.ColorMode,
                                             model.Scaling,
                                             model.Document,
                                             model.DocumentName,
                                             model.TimeAtCreation,
                                             state == JobState.Processing ? DateTime.UtcNow : model.TimeAtProcessing,
                                             state == JobState.Completed ? DateTime.UtcNow : model.TimeAtCompleted);
            // As in UpdateDocument, a concurrent change to this job wins and this new model is
            // discarded.
            Jobs.TryUpdate(jobModel.Id, newModel, model);
            // Throws KeyNotFoundException if the job was removed before this read.
            return Jobs[jobModel.Id];
        }
    }
}
