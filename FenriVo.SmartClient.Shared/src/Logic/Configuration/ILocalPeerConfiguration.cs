/*
 * Per-peer configuration. ILocalPeerConfiguration groups five sections: authorization,
 * registration, printer monitoring, diagnostics and auto-update. IPeerConfiguration and its
 * updater carry the key length, authorization mode, credential renewal timing and domain.
 */
using System;
using System.Collections.Immutable;
using System.Security.Cryptography;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.Peer.Internal;
using FenriVo.SmartClient.Shared.Logic.Devices;

namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface ILocalPeerConfiguration
{
    IAuthorizationConfiguration Authorization { get; }

    IRegistrationConfiguration Registration { get; }

    IPrinterMonitoringConfiguration PrinterMonitoring { get; }

    IDiagnosticsConfiguration Diagnostics { get; }

    IAutoUpdateConfiguration AutoUpdate { get; }
}

/// <summary>
/// Read-only view; changes go through IPeerConfigurationUpdater.
/// </summary>
public interface IPeerConfiguration
{
    uint AuthorizationKeyLength { get; }

    bool ManualAuthorization { get; }

    uint CredentialsRenewalPeriod { get; }

    DateTime CredentialsRenewalTime { get; }

    string UniFlowOnlineDomainName { get; }
}

public interface IPeerConfigurationUpdater
{
    /// <summary>
    /// The first two parameters are nullable, unlike the renewal period and domain name.
    /// </summary>
    void Update(uint? authorizationKeyLength
        , bool? manualAuthorization
        , uint credentialsRenewalPeriod
        , string uniFlowOnlineDomainName);
}

/// <summary>
/// Registration data for this peer; UpdatePeerRegistration sets all five stored values at once.
/// </summary>
public interface IRegistrationConfiguration
{
    string ManagementServer { get; }

    Guid PeerId { get; }

    bool ShowLocationPopup { get; }

    PeerLocation Location { get; }

    string LocationName { get; }

    string TenantSerial { get; }

    void UpdatePeerRegistration(Guid peerId, PeerLocation location, string locationName, bool showLocationPopup, string tenantSerial);
}
