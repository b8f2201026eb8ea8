/*
 * Answers an IPP Get-Jobs request. It reads the jobs for the request's printer URI and filters
 * them by the my-jobs, which-jobs and limit operation attributes. Each remaining job becomes a job
 * attribute group that holds only the requested attributes. The response lists the operation and
 * unsupported groups first, then one group per job, all under a successful status. Job times are
 * reported relative to the first printer's UpSince.
 */
using FenriVo.Ipp.Codec;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.Ipp.Logic.Printers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Attribute = FenriVo.Ipp.Codec.Attributes.Attribute;

namespace FenriVo.Ipp.Logic.Processors
{
	public sealed class GetJobsRequestProcessor : IRequestProcessor
	{
		private readonly ISubmissionService submissionService;
		public List<AttributeName> SupportedAttributes { get; } = new List<AttributeName>
		{
			AttributeName.Charset,
			AttributeName.NaturalLanguage,
			AttributeName.PrinterUri,
			AttributeName.RequestedAttributes,
			AttributeName.RequestingUserName,
			AttributeName.Limit,
			AttributeName.WhichJobs,
			AttributeName.MyJobs
		};

		public GetJobsRequestProcessor(ISubmissionService submissionService)
		{
			this.submissionService = submissionService;
		}

		public Task<IppResponse> ProcessRequestAsync(IppRequest ippRequest)
		{
			ippRequest.ThrowIfNull(nameof(ippRequest));

			IPrinterService printerService = ServiceFactory.GetPrinterService();
			// First throws if the printer service returns no printers. This printer's UpSince is
			// the base for every time attribute built below.
			IPrinter printer = printerService.ReadAll().First();

			IJobService jobService = ServiceFactory.GetJobService(submissionService);
			IEnumerable<IJob> jobs = jobService.ReadByPrinterUri(this.GetPrinterUri(ippRequest));

			// These filters stack lazily on the same sequence. Nothing is enumerated until the
			// ToList when the groups are built.
			if (ippRequest.OperationAttributes().MyJobs())
			{
				jobs = jobs.Where(job => job.RequestingUser == ippRequest.OperationAttributes().RequestingUserName());
			}

			// Any other which-jobs value leaves jobs of every state in the result.
			if (ippRequest.OperationAttributes().WhichJobs() == "completed")
			{
				jobs = jobs.Where(job =>
					job.State == JobState.Completed ||
					job.State == JobState.Canceled ||
					job.State == JobState.Aborted);
			}
			else if (ippRequest.OperationAttributes().WhichJobs() == "not-completed")
			{
				jobs = jobs.Where(job =>
					job.State == JobState.Pending ||
					job.State == JobState.PendingHeld ||
					job.State == JobState.ProcessingStopped ||
					job.State == JobState.Processing);
			}

			// Take applies after the user and state filters. With limit 2 and five matching jobs,
			// the first two in service order remain, and zero or a negative limit leaves none.
			jobs = jobs.Take(ippRequest.OperationAttributes().Limit());

			List<AttributeName> requestedAttributeNames = ippRequest.OperationAttributes().RequestedAttributes();

			// The operation and unsupported groups always come first. A null requested-attributes
			// list falls back to job-id and job-uri.
			IEnumerable<AttributeGroup> attributeGroups =
				new List<AttributeGroup>
				{
					this.GetOperationAttributes(ippRequest),
					this.GetUnsupportedAttributes(ippRequest)
				}.Concat(jobs.Select(job => MapToJobAttributeGroup(job, printer, requestedAttributeNames ?? DefaultRequestedAttributes))).ToList();

			IppResponse response = new IppResponse(StatusCode.SuccessfulOk, ippRequest.RequestId, attributeGroups);
			return Task.FromResult(response);
		}

		internal static AttributeGroup MapToJobAttributeGroup(IJob job, IPrinter printer, IReadOnlyCollection<AttributeName> requestedAttributeNames)
		{
			// The copy is extended while the original is tested, so group names expand into their
			// member names without changing the later All check.
			List<AttributeName> requestedAttributeNamesList = requestedAttributeNames.ToList();

			if (requestedAttributeNames.Contains(AttributeNames.JobDescriptionAttribute))
			{
				requestedAttributeNamesList.AddRange(AttributeNames.JobDescriptionAttributeNames);
			}

			if (requestedAttributeNames.Contains(AttributeNames.JobTemplateAttribute))
			{
				requestedAttributeNamesList.AddRange(AttributeNames.JobTemplateAttributeNames);
			}

			// Every job attribute is built first and filtered afterwards. Processing and completed
			// times stay null until the job reaches that stage.
			Attribute[] attributes =
			{
				Attribute.JobName(job.JobName),
				Attribute.Charset(Ipp.Codec.Attributes.Values.CharsetValue.Utf8),
				Attribute.NaturalLanguage("en-us"),
				Attribute.JobId(job.Id.Value),
				Attribute.JobUri(job.JobUri.Value),
				Attribute.JobOriginatingUserName(job.RequestingUser),
				Attribute.JobState(job.State),
				Attribute.JobStateReasons(job.StateReasons),
				Attribute.Sides(job.DuplexMode),
				Attribute.Copies(job.NumberOfCopies),
				Attribute.OrientationRequested(job.Orientation),
				Attribute.Finishings(job.FinishingOptions.ToArray()),
				Attribute.PrintColorMode(job.ColorMode),
				Attribute.PrintScaling(job.Scaling),
				Attribute.JobPrinterUri(new UriBuilder(job.PrinterUri.Value).ToIppUri().Uri),
				Attribute.TimeAtCreation(job.TimeAtCreation - printer.UpSince),
				Attribute.TimeAtProcessing(job.TimeAtProcessing.HasValue ? job.TimeAtProcessing.Value - printer.UpSince : default(TimeSpan?)),
				Attribute.TimeAtCompleted(job.TimeAtCompleted.HasValue ? job.TimeAtCompleted.Value - printer.UpSince : default(TimeSpan?)),
				Attribute.JobPrinterUpTime(DateTime.UtcNow - printer.UpSince)
			};

			// When "all" is requested, every attribute is kept. Otherwise, requesting job-id and
			// job-description keeps job-id plus each description attribute present here.
			return
				AttributeGroup.Job(
					requestedAttributeNames.Contains(AttributeNames.All)
						? attributes
						: attributes.Where(attribute => requestedAttributeNamesList.Contains(attribute.Name)).ToArray());
		}

		/// <summary>
		/// This default is used only when the request carries no requested-attributes list.
		/// </summary>
		private static IReadOnlyCollection<AttributeName> DefaultRequestedAttributes { get; } = new[] 
		{
			AttributeName.JobId,
			AttributeName.JobUri
		};
	}
}
