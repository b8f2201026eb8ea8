namespace FenriVo.SmartClient.Data.Remote.Abstraction
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using JetBrains.Annotations;
    using FenriVo.SmartClient.Data.Remote.Model;

    /// <summary>
    /// Wrapper for synchronous UniFLOW Online server API that requires authentication
    /// </summary>
    [PublicAPI("Wrapper for synchronous UniFLOW Online server API that requires authentication")]
    public interface IUniflowOnlineAuthenticatedServer
    {
        /// <summary>Gets the base URI of the UniFLOW Online server</summary>
        Uri BaseUri { get; }

        /// <summary>
        /// Sends a peer registration request containing the provided information
        /// </summary>
        Task<PeersResponse> SendPeerRegistrationRequestAsync(PeersRequest peersRequest, CancellationToken cancellationToken);

        /// <summary>
        /// Obtains a new printer monitoring configuration
        /// </summary>
        Task<PrinterMonitoringConfigurationResponse> SendPrinterMonitoringConfigurationRequestAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Obtains a new list of SIPP printer configurations
        /// </summary>
        Task<UniversalOutputQueuePrintersResponse> SendUniversalOutputQueueIppPrintersRequestAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Obtains a new list of zero trust printer configurations
        /// </summary>
        Task<UniversalOutputQueuePrintersResponse> SendUniversalOutputQueueZeroTrustPrintersRequestAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Obtains a new UOQ configuration
        /// </summary>
        Task<UniversalOutputQueueConfigurationResponse> SendUniversalOutputQueueConfigurationRequestAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Sends a POST request to the UniFLOW Online server with one or more multipart form-data parts that contain the accounting data specified in the given accounting upload information object's content-field
        /// </summary>
        Task<AccountingDataUploadResponse> SendAccountingDataUploadRequestAsync(AccountingUploadRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Sends a POST request to the UniFLOW Online WebSubmission server with a multipart form-data part that contains the print data.
        /// </summary>
        Task<EmptyResponse> SendUniFlowOnlineJobSubmissionRequestAsync(Guid userId, Dictionary<string, HttpContent> parts, CancellationToken cancellationToken);

        /// <summary>
        /// Sends a POST request to the UniFLOW Online server with a multipart form-data part that contains the print data.
        /// </summary>
        Task<UniversalOutputQueueForwardPrintJobResponse> SendUniversalOutputQueueForwardPrintJobRequestAsync(UniversalOutputQueueForwardPrintJobRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Sends a PUT request to the given uri that notifies the cloud device server of the upload is ready and gives it the apid and upid header values
        /// </summary>
        Task<EmptyResponse> SendUniversalOutputQueueForwardPrintJobReadyRequestAsync(Guid jobId, UniversalOutputQueueForwardPrintJobReadyRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Obtains a new diagnostics configuration
        /// </summary>
        Task<DiagnosticsConfigurationResponse> SendDiagnosticsConfigurationRequestAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Sends a diagnostics upload information request
        /// </summary>
        Task<DiagnosticsUploadInformationResponse> SendDiagnosticsUploadInformationRequestAsync(CancellationToken cancellationToken);
    }
}
