/*
 * Registers this machine as a peer with the server on a fifteen-minute interval and keeps
 * RegistrationStatus and the started, completed and failed events in step with each attempt.
 * StartRegistrationLoopAsync hands TryRegisterPeerAsync to a PeriodicalTaskRunner, and the
 * Continuation it returns decides whether the runner reschedules, retries fast or stops. The
 * chosen local IPv4 address and the PeerLocation are fields shared by the loop, the public force,
 * reset and update methods, and the address-change handler. Those callers change the fields and
 * interrupt the runner, and the public ones then await the next completed or failed attempt.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using FenriVo.SmartClient.Shared.Infrastructure.System;
using FenriVo.SmartClient.Shared.Infrastructure.Utility;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Events;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.Utility.System;
using EndPoint = FenriVo.SmartClient.Shared.Logic.Http.ApiModel.EndPoint;

namespace FenriVo.SmartClient.Shared.Logic.Peer.Internal;

internal sealed class PeerRegistrationService : IPeerRegistrationService
{
    /// <summary>
    /// Type names of the two services advertised in every registration request.
    /// </summary>
    private const string PrintJobInfoServiceTypeName = "JobInformation";
    private const string SpoolFileServiceTypeName = "SpoolStorage";

    /// <summary>
    /// Interval the runner waits after an attempt returns Reschedule: after a success, and after a
    /// 401 whose type does not end the loop.
    /// </summary>
    private static readonly TimeSpan RegistrationTimeInterval = TimeSpan.FromMinutes(15);

    private readonly IGlobalConfiguration globalConfiguration;
    private readonly IRegistrationConfiguration registrationConfiguration;
    private readonly IUniflowOnlineAuthenticatedServer uniflowOnlineServer;
    private readonly ILocalIPAddressesMonitor localIpAddressesMonitor;
    private readonly IPeerAuthorizationService peerAuthorizationService;
    private readonly INameService nameService;
    private readonly NLog.ILogger logger;

    /// <summary>
    /// Starts from the stored configuration and is replaced by a reset, an update or an address
    /// change; each request sends the current value.
    /// </summary>
    private PeerLocation peerLocation;
    /// <summary>
    /// Can hold null when no IPv4 address is found, and RegisterPeerAsync then refuses to register.
    /// </summary>
    private IPAddress ipAddress;
    /// <summary>
    /// Set only while StartRegistrationLoopAsync is running, so the Interrupt calls elsewhere do
    /// nothing before the loop starts or after it ends.
    /// </summary>
    private PeriodicalTaskRunner? registrationRunner;

    public event Events.EventHandler<IPeerRegistrationService, EventArgs>? RegistrationStarted;

    public event Events.EventHandler<IPeerRegistrationService, EventArgs>? RegistrationCompleted;

    public event Events.EventHandler<IPeerRegistrationService, EventArgs>? RegistrationFailed;

    public RegistrationStatus RegistrationStatus { get; private set; } = new();

    public PeerRegistrationService(IGlobalConfiguration globalConfiguration, IRegistrationConfiguration registrationConfiguration, IUniflowOnlineAuthenticatedServer uniflowOnlineServer, ILocalIPAddressesMonitor localIpAddressesMonitor, IPeerAuthorizationService peerAuthorizationService, INameService nameService, NLog.ILogger logger)
    {
        globalConfiguration.ThrowIfNull(nameof(globalConfiguration));
        registrationConfiguration.ThrowIfNull(nameof(registrationConfiguration));
        uniflowOnlineServer.ThrowIfNull(nameof(uniflowOnlineServer));
        localIpAddressesMonitor.ThrowIfNull(nameof(localIpAddressesMonitor));
        peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));
        nameService.ThrowIfNull(nameof(nameService));
        logger.ThrowIfNull(nameof(logger));

        this.globalConfiguration = globalConfiguration;
        this.registrationConfiguration = registrationConfiguration;
        this.uniflowOnlineServer = uniflowOnlineServer;
        this.localIpAddressesMonitor = localIpAddressesMonitor;
        this.peerAuthorizationService = peerAuthorizationService;
        this.nameService = nameService;
        this.logger = logger;
        peerLocation = registrationConfiguration.Location;
        ipAddress = GetCurrentSystemIpAddress();

        this.localIpAddressesMonitor.AddressesChanged += LocalIPAddressesMonitor_AddressesChanged;
    }

    public async Task StartRegistrationLoopAsync(CancellationToken cancellationToken)
    {
        logger.Debug("Starting peer registration...");
        registrationRunner = new PeriodicalTaskRunner(RegistrationTimeInterval, TryRegisterPeerAsync, logger);
        await registrationRunner.StartAsync(cancellationToken);
        registrationRunner = null;
        logger.Debug("Peer registration stopped successfully.");
    }

    public async Task ForceReRegistrationAsync()
    {
        logger.Debug("Forcing re-registration...");
        // The IP is refreshed before the interrupt, so the next attempt sends the current address.
        ipAddress = GetCurrentSystemIpAddress();
        registrationRunner?.Interrupt();
        // Completes after the next attempt whether it succeeded or failed; the task does not carry
        // the outcome, which is left to RegistrationStatus and the events.
        await NextRegistrationCompletionAsync();
    }

    public async Task ResetLocationAsync()
    {
        logger.Debug("Resetting location...");
        // The next request carries no location ID and ForceLocationLookup set to true.
        peerLocation = PeerLocation.ResetLocation();
        registrationRunner?.Interrupt();
        await NextRegistrationCompletionAsync();
    }

    public async Task UpdateLocationAsync(string locationId)
    {
        logger.Debug("Updating location...");
        // The new location is persisted only when a registration succeeds, through
        // UpdatePeerRegistration.
        peerLocation = PeerLocation.WithLocationId(locationId);
        registrationRunner?.Interrupt();
        await NextRegistrationCompletionAsync();
    }

    private void LocalIPAddressesMonitor_AddressesChanged(ILocalIPAddressesMonitor sender, EventArgs args)
    {
        if (localIpAddressesMonitor.Addresses.Contains(ipAddress))
        {
            logger.Debug($"Local IP addresses changed, no reregistration needed because {ipAddress} is still valid.");
            return;
        }
        logger.Debug("Local IP addresses changed, triggering reregistration and location reset.");

        ipAddress = GetCurrentSystemIpAddress();
        peerLocation = PeerLocation.ResetLocation();
        registrationRunner?.Interrupt();
    }

    /// <summary>
    /// Maps the outcome of each attempt to a Continuation for the runner: success reschedules, and
    /// a failure retries fast unless the server's problem details say otherwise.
    /// </summary>
    private async Task<PeriodicalTaskRunner.Continuation> TryRegisterPeerAsync(CancellationToken cancellationToken)
    {
        try
        {
            // The status moves to Registering or Reregistering before the request is sent.
            TriggerRegistrationStarted();
            await RegisterPeerAsync(cancellationToken);
            TriggerRegistrationCompleted();
            return PeriodicalTaskRunner.Continuation.Reschedule;
        }
        catch (RemoteServerException exception)
        {
            logger.Warn(exception, $"Server '{uniflowOnlineServer.BaseUri}' cannot register peer '{nameService.FQDN}': {exception.Message}");

            // The error body is parsed only when it is declared as application/problem+json.
            var error = exception.Response.Content.Headers.ContentType?.MediaType == "application/problem+json" ? exception.RawError.FromJson<Error>() : null;

            TriggerRegistrationFailed();

            if (error != null)
            {
                // Example: a 401 problem of type InvalidLicense or InvalidSignature stops the
                // loop, a 401 with any other type waits the normal interval, and a 404 or 500
                // problem retries fast.
                return error switch
                {
                    { Status: 401, Type: "InvalidLicense" } => PeriodicalTaskRunner.Continuation.Terminate,
                    { Status: 401, Type: "InvalidSignature" } => PeriodicalTaskRunner.Continuation.Terminate,
                    { Status: 401 } => PeriodicalTaskRunner.Continuation.Reschedule,
                    _ => PeriodicalTaskRunner.Continuation.RetryFast
                };
            }
            else
            {
                // A failure response without the problem+json content type retries fast.
                return PeriodicalTaskRunner.Continuation.RetryFast;
            }
        }
        catch (Exception exception)
        {
            // Every other exception, including cancellation and the InvalidOperationException
            // thrown for a missing IP, marks the status failed and asks for a fast retry.
            logger.Warn(exception, $"Server '{uniflowOnlineServer.BaseUri}' cannot register peer '{nameService.FQDN}': {exception.Message}");
            TriggerRegistrationFailed();
            return PeriodicalTaskRunner.Continuation.RetryFast;
        }
    }

    private async Task RegisterPeerAsync(CancellationToken cancellationToken)
    {
        // Registration needs a local IP; without one the attempt throws before the server is
        // contacted.
        if (ipAddress != null)
        {
            logger.Debug($"Trying to register peer '{nameService.FQDN}' with local IP {ipAddress}...");
        }
        else
        {
            logger.Debug($"Trying to register peer '{nameService.FQDN}' without a local IP ...");
            throw new InvalidOperationException("Cannot register without any local IP address.");
        }

        Guid? userId = await peerAuthorizationService.FindUserIdAsync(cancellationToken);
        PeersResponse response = await SendPeerRegistrationRequestAsync(userId, cancellationToken);
        // A ForceReRegister value other than "0" is only logged, and the attempt still counts as a
        // success.
        if (response.ForceReRegister != "0")
        {
            logger.Warn("Unexpected peer registration response... ignored.");
        }

        logger.Info($"Successfully registered peer which has now ID '{response.Id}'.");

        // Stores the peer ID from the server together with the location that was sent, the
        // returned location name, the popup flag (true only for "1") and the tenant serial.
        registrationConfiguration.UpdatePeerRegistration(response.Id, peerLocation, response.LocationName, response.ShowLocationPopup == "1", response.TenantSerial);

        logger.Debug($"Registration completed with IP address: {ipAddress} and location {response.LocationName}");
    }

    private async Task<PeersResponse> SendPeerRegistrationRequestAsync(Guid? userId, CancellationToken cancellationToken)
    {
        // The request combines installation data from the global configuration, the stored peer
        // ID, the identity from the name service, and the chosen IP and current location. It adds
        // two services whose endpoints share one user and the full list of local addresses.
        return await uniflowOnlineServer.SendPeerRegistrationRequestAsync(new PeersRequest
        {
            Peer =
            {
                InstallerId = globalConfiguration.InstallerId,
                PackageVersion = globalConfiguration.PackageVersion,
                ProductVersion = globalConfiguration.ProductVersion,
                SystemId = globalConfiguration.SystemId,

                Id = registrationConfiguration.PeerId,
                UserName = nameService.UserName,
                DomainName = nameService.DomainName,
                LocalIPAddress = ipAddress,
                HostName = nameService.HostName,
                Location = peerLocation,
            },
            Services = { new Service
                {
                    Type = PrintJobInfoServiceTypeName,
                    EndPoints =
                    {
                        new EndPoint
                        {
                            // The endpoint URL is the REST API URI for this machine's FQDN plus
                            // the service path, sent in absolute form.
                            Url = globalConfiguration.GetRestApiUri(nameService.FQDN, "/rest/1.0/services/jobinformation").AbsoluteUri,
                            UserName = nameService.UserName,
                            UserId = userId,
                            LocalIPAddresses = localIpAddressesMonitor.Addresses,
                        }
                    },
                },
                new Service
                {
                    Type = SpoolFileServiceTypeName,
                    EndPoints =
                    {
                        new EndPoint
                        {
                            Url = globalConfiguration.GetRestApiUri(nameService.FQDN, "/rest/1.0/services/spoolstorage").AbsoluteUri,
                            UserName = nameService.UserName,
                            UserId = userId,
                            LocalIPAddresses = localIpAddressesMonitor.Addresses,
                        }
                    },
                }
            },
        }, cancellationToken);
    }

    private IPAddress? GetCurrentSystemIpAddress()
    {
        // Prefers the IPv4 address that GetConnectionIPAddress reports for the server's base URI.
        // It falls back to the first IPv4 address the monitor lists, and returns null when neither
        // exists.
        var ipAddress = IPGlobalProperties.GetIPGlobalProperties()
            .GetConnectionIPAddress(uniflowOnlineServer.BaseUri, AddressFamily.InterNetwork);
        if (ipAddress == null)
        {
            ipAddress = localIpAddressesMonitor.Addresses.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
        }

        return ipAddress;
    }

    private void TriggerRegistrationStarted()
    {
        // A peer that was Registered becomes Reregistering; any other state, failed included,
        // becomes Registering.
        RegistrationStatus = RegistrationStatus is RegistrationStatus.Registered ? RegistrationStatus.Reregistering : RegistrationStatus.Registering;
        RegistrationStarted?.Invoke(this, EventArgs.Empty);
    }

    private void TriggerRegistrationCompleted()
    {
        RegistrationStatus = RegistrationStatus.Registered;
        RegistrationCompleted?.Invoke(this, EventArgs.Empty);
    }

    private void TriggerRegistrationFailed()
    {
        RegistrationStatus = RegistrationStatus.RegistrationFailed;
        RegistrationFailed?.Invoke(this, EventArgs.Empty);
    }

    private Task NextRegistrationCompletionAsync()
    {
        // With default TaskCompletionSource options, SetResult can run the awaiting caller's
        // continuation inline, inside the event invocation.
        TaskCompletionSource taskCompletion = new();

        // Note: the event handlers are called directly on the event raising thread, no async / await / sync
        RegistrationCompleted += OnRegistrationCompletedOrFailed;
        RegistrationFailed += OnRegistrationCompletedOrFailed;

        return taskCompletion.Task;

        void OnRegistrationCompletedOrFailed(IPeerRegistrationService sender, EventArgs args)
        {
            // The handler removes itself from both events before completing, so only the first
            // completion or failure after subscribing resolves the task, and SetResult runs once.
            RegistrationCompleted -= OnRegistrationCompletedOrFailed;
            RegistrationFailed -= OnRegistrationCompletedOrFailed;
            taskCompletion.SetResult();
        }
    }
}
