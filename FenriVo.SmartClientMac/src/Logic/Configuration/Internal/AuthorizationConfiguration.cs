/*
 * Holds a peer's authorization state: an RSA key pair, access and refresh tokens, and client
 * credentials, all filled from JSON and afterwards changed only through the three update methods.
 * Each update stores its new values before raising ConfigurationChanged, so handlers read the
 * updated state. UpdateTokens and UpdatePeerCredentials raise the event only when a compared value
 * differs, while UpdateRsaParameters raises it on every call.
 */
using System;
using System.Security.Cryptography;

using Newtonsoft.Json;

using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.Utility.System;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal;

internal sealed class AuthorizationConfiguration : IAuthorizationConfiguration
{
    public AuthorizationConfiguration()
    {
    }

    public event EventHandler? ConfigurationChanged;

    /// <summary>
    /// The JSON names come from the attributes, not the property names. TokenUri is stored as
    /// "TokenUrl", RedirectUri as "RedirectUrl" and UserId as "UserID", so renaming a property
    /// keeps the file format but editing an attribute string changes it. The JsonProperty
    /// attributes let Json.NET fill the private setters on load.
    /// </summary>
    [JsonProperty("KeyPair")]
    [JsonConverter(typeof(RsaParameterJsonConverter))]
    public RSAParameters KeyPair { get; private set; }

    [JsonProperty("AccessToken")]
    public string AccessToken { get; private set; }

    [JsonProperty("AccessTokenExpiration")]
    public DateTime AccessTokenExpiration { get; private set; }

    [JsonProperty("RefreshToken")]
    public string RefreshToken { get; private set; }

    [JsonProperty("ClientId")]
    public string ClientId { get; private set; }

    [JsonProperty("ClientSecret")]
    public string ClientSecret { get; private set; }

    [JsonProperty("CredentialsExpiration")]
    public DateTime CredentialsExpiration { get; private set; }

    [JsonProperty("Scope")]
    public string Scope { get; private set; }

    [JsonProperty("TokenUrl")]
    public Uri TokenUri { get; private set; }

    [JsonProperty("RedirectUrl")]
    public Uri RedirectUri { get; private set; }

    [JsonProperty("UserID")]
    public Guid? UserId { get; private set; }

    public void UpdateTokens(PeerAuthorizationInfo info)
    {
        info.ThrowIfNull(nameof(info));

        // Strings compare by value and Uri by its equality operator, so calling twice with the
        // same tokens raises the event only once. Any single difference replaces all three fields
        // together.
        if (info.AccessToken != AccessToken ||
            info.AccessTokenExpiration != AccessTokenExpiration ||
            info.RefreshToken != RefreshToken)
        {
            AccessToken = info.AccessToken;
            AccessTokenExpiration = info.AccessTokenExpiration;
            RefreshToken = info.RefreshToken;
            NotifyConfigurationChanged();
        }
    }

    public void UpdatePeerCredentials(PeerCredentialsInfo info)
    {
        info.ThrowIfNull(nameof(info));

        // This applies the UpdateTokens rule to seven fields: one difference replaces all seven
        // and raises a single event.
        if (info.ClientID != ClientId ||
            info.ClientSecret != ClientSecret ||
            info.CredentialsExpiration != CredentialsExpiration ||
            info.Scope != Scope ||
            info.TokenUri != TokenUri ||
            info.RedirectUri != RedirectUri ||
            info.UserId != UserId)
        {
            ClientId = info.ClientID;
            ClientSecret = info.ClientSecret;
            CredentialsExpiration = info.CredentialsExpiration;
            Scope = info.Scope;
            TokenUri = info.TokenUri;
            RedirectUri = info.RedirectUri;
            UserId = info.UserId;
            NotifyConfigurationChanged();
        }
    }

    public void UpdateRsaParameters(RSAParameters rsaParameters)
    {
        // Nothing is compared here, so every call raises ConfigurationChanged, even when the key
        // pair is unchanged.
        KeyPair = rsaParameters;
        NotifyConfigurationChanged();
    }

    private void NotifyConfigurationChanged()
    {
        ConfigurationChanged?.Invoke(this, EventArgs.Empty);
    }
}
