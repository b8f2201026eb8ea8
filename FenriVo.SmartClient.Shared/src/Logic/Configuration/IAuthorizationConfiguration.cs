/*
 * Holds the peer's OAuth-style authorization state: the RSA key pair, access and refresh tokens
 * with expiry, client credentials, endpoints, user and scope. ConfigurationChanged signals updates
 * made through the three Update methods.
 */
using System;
using System.Security.Cryptography;
using FenriVo.SmartClient.Shared.Logic.Peer;

namespace FenriVo.SmartClient.Shared.Logic.Configuration;

public interface IAuthorizationConfiguration
{
    event EventHandler? ConfigurationChanged;

    RSAParameters KeyPair { get; }

    string? AccessToken { get; }

    DateTime AccessTokenExpiration { get; }

    string? RefreshToken { get; }

    string? ClientId { get; }

    string? ClientSecret { get; }

    DateTime CredentialsExpiration { get; }

    Uri? TokenUri { get; }

    Uri? RedirectUri { get; }

    Guid? UserId { get; }

    string? Scope { get; }

    void UpdateTokens(PeerAuthorizationInfo info);

    void UpdatePeerCredentials(PeerCredentialsInfo info);

    void UpdateRsaParameters(RSAParameters rsaParameters);
}
