/*
 * Declares the management server's endpoints as factory methods. Each method returns a request
 * builder typed to that endpoint's response, so a caller picks an endpoint here and then
 * configures and sends the request through IRequestBuilder. BaseUri is exposed next to these
 * factories.
 */
using System;
using FenriVo.SmartClient.Data.Remote.Model;

namespace FenriVo.SmartClient.Data.Remote.Abstraction {
	public interface IManagementServer {
		Uri BaseUri { get; }

		/// <summary>
		/// Silent registration is the only builder here that takes several arguments: a code, a
		/// signature and a forceGetUser flag.
		/// </summary>
		IRequestBuilder<AuthorizationResponse> BuildSilentRegistrationRequest( string code, string signature, bool forceGetUser );
		IRequestBuilder<AuthorizationResponse> BuildRefreshAuthorizationRequest();
		IRequestBuilder<PeersResponse> BuildPeersRequest();
		IRequestBuilder<PrinterMonitoringConfigurationResponse> BuildPrinterMonitoringConfigurationRequest();
		IRequestBuilder<UniversalOutputQueuePrintersResponse> BuildUniversalOutputQueueIppPrintersRequest();
		IRequestBuilder<UniversalOutputQueuePrintersResponse> BuildUniversalOutputQueueZeroTrustPrintersRequest();

		IRequestBuilder<UniversalOutputQueueConfigurationResponse> BuildUniversalOutputQueueConfigurationRequest();
		IRequestBuilder<AccountingDataUploadResponse> BuildAccountingDataUploadRequest();
		IRequestBuilder<EmptyResponse> BuildUniFlowOnlineJobSubmissionRequest( Guid userId );
		/// <summary>
		/// Forwarding a print job uses two builders. The first returns the forward response, and
		/// the second is a separate ready request that takes the job's Guid and is typed with
		/// EmptyResponse.
		/// </summary>
		IRequestBuilder<UniversalOutputQueueForwardPrintJobResponse> BuildUniversalOutputQueueForwardPrintJobRequest();
		IRequestBuilder<EmptyResponse> BuildUniversalOutputQueueForwardPrintJobReadyRequest( Guid jobId );
		IRequestBuilder<DiagnosticsConfigurationResponse> BuildDiagnosticsConfigurationRequest();
		IRequestBuilder<DiagnosticsUploadInformationResponse> BuildDiagnosticsUploadInformationRequest();
	}
}
