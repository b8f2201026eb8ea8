/*
 * Presents one print job as a live object over an immutable job model: every property reads the
 * current model, and every change goes through the repository, which returns a replacement model
 * that is stored back in jobModel. Submission moves the job to Processing, hands the whole Job to
 * the submission service, then moves it to Completed, so the service sees the Processing state
 * while it works. Code that needs to see updates must share one Job instance, because the model
 * reference is swapped rather than mutated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Attributes.Values;

namespace FenriVo.Ipp.Logic.Jobs.Internal

{
    public sealed class Job : IJob
    {
        private readonly IJobRepository jobRepository;

        private readonly ISubmissionService submissionService;

        /// <summary>
        /// Not readonly, because AddDocument and UpdateState replace it with the model the
        /// repository returns.
        /// </summary>
        private IJobModel jobModel;

        public Job(IJobModel jobModel, IJobRepository jobRepository, ISubmissionService submissionService)
        {
            jobModel.ThrowIfNull(nameof(jobModel));
            jobRepository.ThrowIfNull(nameof(jobRepository));
            submissionService.ThrowIfNull(nameof(submissionService));

            this.jobModel = jobModel;
            this.jobRepository = jobRepository;
            this.submissionService = submissionService;
        }

        public JobId Id => this.jobModel.Id;

        public Printers.PrinterUri PrinterUri => this.jobModel.PrinterUri;

        public JobUri JobUri
        {
            get
            {
                // Recomputed on each read from the printer URI: for a printer path /ipp and job id
                // 7, the path becomes /ipp/7/.
                var uriBuilder = new UriBuilder(this.jobModel.PrinterUri.Value);
                uriBuilder.Path += $"/{this.Id.Value}/";
                return new JobUri(uriBuilder.ToIppUri().Uri);
            }
        }

        public JobState State => this.jobModel.State;

        /// <summary>
        /// The model can hold a null document until AddDocument supplies one.
        /// </summary>
        public bool HasDocument => this.jobModel.Document != null;

        public Document Document => this.jobModel.Document;

        public NameWithLanguageValue RequestingUser => this.jobModel.RequestingUser;

        public NameWithLanguageValue JobName => this.jobModel.JobName;

        public DuplexMode DuplexMode => this.jobModel.DuplexMode;

        public IReadOnlyCollection<Finishing> FinishingOptions => this.jobModel.FinishingOptions;

        public int NumberOfCopies => this.jobModel.NumberOfCopies;

        public OrientationRequested Orientation => this.jobModel.Orientation;

        public MediaSource MediaSource => this.jobModel.MediaSource;
        
        public ColorMode ColorMode => this.jobModel.ColorMode;

        public PrintScaling Scaling => this.jobModel.Scaling;

        public PrintQuality PrintQuality => this.jobModel.PrintQuality;
        
        public DateTime TimeAtCreation => this.jobModel.TimeAtCreation;

        public DateTime? TimeAtProcessing => this.jobModel.TimeAtProcessing;

        public DateTime? TimeAtCompleted => this.jobModel.TimeAtCompleted;

        public string[] StateReasons => this.jobModel.StateReasons;

        public void Remove()
        {
            this.jobRepository.Remove(this.jobModel);
        }

        public void AddDocument(
            NameWithLanguageValue documentName,
            Document document)
        {
            this.jobModel = this.jobRepository.UpdateDocument(this.jobModel, documentName, document);
        }

        public async Task SubmitAsync()
        {
            this.UpdateState(JobState.Processing);
            await this.submissionService.SubmitAsync(this);
            // If the submission throws, this line is skipped and the job stays in Processing.
            this.UpdateState(JobState.Completed);
        }

        public void UpdateState(JobState state)
        {
            this.jobModel = this.jobRepository.UpdateState(this.jobModel, state);
        }
    }
}
