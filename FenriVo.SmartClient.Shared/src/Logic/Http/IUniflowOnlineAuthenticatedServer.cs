/*
 * Typed calls against a server rooted at BaseUri. They cover peer registration, printer and
 * output-queue configuration, budget and accounting, job submission and forwarding, public print,
 * diagnostics, auto-update, emergency-mode settings and sign-up configuration. Every call takes a
 * CancellationToken. All but the package download return a typed result rather than raw HTTP.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

namespace FenriVo.SmartClient.Shared.Logic.Http;

public interface IUniflowOnlineAuthenticatedServer
{
    Uri BaseUri { get; }

    /// <summary>
    /// Registers this peer: the PeersRequest body is sent and a PeersResponse comes back.
    /// </summary>
    Task<PeersResponse> SendPeerRegistrationRequestAsync(PeersRequest peersRequest, CancellationToken cancellationToken);

    Task<PrinterMonitoringConfigurationResponse> SendPrinterMonitoringConfigurationRequestAsync(CancellationToken cancellationToken);

    Task<bool> SendIsBudgetEnabledRequestAsync(CancellationToken cancellationToken);

    /// <summary>
    /// These three printer lists share UniversalOutputQueuePrintersResponse and have the same
    /// signature, so one handler can process any of their results.
    /// </summary>
    Task<UniversalOutputQueuePrintersResponse>
        SendPdfMailboxPrintersRequestAsync(CancellationToken cancellationToken);

    Task<UniversalOutputQueuePrintersResponse>
        SendUniversalOutputQueueIppPrintersRequestAsync(CancellationToken cancellationToken);

    Task<UniversalOutputQueuePrintersResponse>
        SendUniversalOutputQueueZeroTrustPrintersRequestAsync(CancellationToken cancellationToken);

    Task<UniversalOutputQueueConfigurationResponse> SendUniversalOutputQueueConfigurationRequestAsync(
        CancellationToken cancellationToken);

    Task<AccountingDataUploadResponse> SendAccountingDataUploadRequestAsync(AccountingUploadRequest request,
        CancellationToken cancellationToken);

    /// <summary>
    /// Submission is keyed by a user Guid and carries a dictionary of named HttpContent parts. It
    /// returns an EmptyResponse.
    /// </summary>
    Task<EmptyResponse> SendUniFlowOnlineJobSubmissionRequestAsync(Guid userId,
        Dictionary<string, HttpContent> parts, CancellationToken cancellationToken);

    /// <summary>
    /// Forwarding uses two calls. The forward request returns a
    /// UniversalOutputQueueForwardPrintJobResponse, and the ready call is addressed by a job Guid
    /// and has its own body.
    /// </summary>
    Task<UniversalOutputQueueForwardPrintJobResponse> SendUniversalOutputQueueForwardPrintJobRequestAsync(
        UniversalOutputQueueForwardPrintJobRequest request, CancellationToken cancellationToken);

    Task<EmptyResponse> SendUniversalOutputQueueForwardPrintJobReadyRequestAsync(Guid jobId,
        UniversalOutputQueueForwardPrintJobReadyRequest request, CancellationToken cancellationToken);

    /// <summary>
    /// Public print jobs use the same pair of calls, but the ready call is keyed by a string
    /// submission id instead of a Guid.
    /// </summary>
    Task<PublicPrintJobResponse> SendPublicPrintJobRequestAsync(PublicPrintJobRequest request,
        CancellationToken cancellationToken);

    Task<EmptyResponse> SendPublicPrintJobReadyRequestAsync(string submissionId, PublicPrintJobReadyRequest request,
        CancellationToken cancellationToken);

    Task<DiagnosticsConfigurationResponse> SendDiagnosticsConfigurationRequestAsync(CancellationToken cancellationToken);

    Task<DiagnosticsUploadInformationResponse>
        SendDiagnosticsUploadInformationRequestAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Every auto-update call takes the installer id and package version. The download also needs a
    /// transaction token, and it is the only call in this interface that returns a raw
    /// HttpResponseMessage.
    /// </summary>
    Task<AutoUpdateAvailabilityResponse> SendAutoUpdateAvailabilityRequestAsync(SmartClientInstallerId installerId,
        SmartClientPackageVersion packageVersion, CancellationToken cancellationToken);

    Task<AutoUpdateTokenResponse> SendAutoUpdateTokenRequestAsync(SmartClientInstallerId installerId,
        SmartClientPackageVersion packageVersion, CancellationToken cancellationToken);

    Task<HttpResponseMessage> SendAutoUpdatePackageDownloadRequestAsync(SmartClientInstallerId installerId,
        SmartClientPackageVersion packageVersion, string transactionToken, CancellationToken cancellationToken);

    Task<EmergencyModeStatusUriResponse> SendEmergencyModeStatusSettingsRequestAsync(CancellationToken cancellationToken);
    
    Task<PublicSignUpConfigurationResponse> GetPublicSignUpConfigurationAsync(CancellationToken cancellationToken);
}
