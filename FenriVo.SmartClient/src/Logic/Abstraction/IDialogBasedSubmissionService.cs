/*
 * Extends ISubmissionService for submissions driven by dialog windows. The windows report back
 * through the two callback methods, and JobInformationChanged is raised with the service itself as
 * sender.
 */
using System;
using System.Threading.Tasks;
using FenriVo.Ipp.Logic;
using FenriVo.Ipp.Logic.Jobs;
using FenriVo.SmartClient.Data.Configuration.Abstraction;
using FenriVo.SmartClient.Logic.Abstraction.IppJob;
using FenriVo.SmartClient.Logic.Events;
using FenriVo.SmartClient.Logic.Immutable;

namespace FenriVo.SmartClient.Logic.Abstraction {
	public interface IDialogBasedSubmissionService : ISubmissionService {
		event EventHandler<IDialogBasedSubmissionService, EventArgs> JobInformationChanged;

		IJobInformation JobInformation { get; }

		/// <summary>
		/// The choice is remembered for timeToRememberChoice, which is nullable, so a caller can
		/// pass no duration.
		/// </summary>
		Task WindowCallbackAsync( DeviceSelectionAction action, JobId jobId, IIppPrinter printer, TimeSpan? timeToRememberChoice );
		Task LocationSelectionWindowCallbackAsync( bool hasSelectedLocation, string locationId );
	}
}
