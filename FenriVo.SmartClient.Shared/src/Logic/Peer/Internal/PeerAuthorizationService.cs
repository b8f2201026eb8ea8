using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Formatting;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Infrastructure.Utility;
using FenriVo.SmartClient.Shared.Logic.Configuration;
using FenriVo.SmartClient.Shared.Logic.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.SmartClient.Shared.ViewModel;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.Peer.Internal;

/// <summary>
/// Authorizes this peer with the cloud service and hands out its access token (the design is
/// described in stubs/CloudServer/AUTHORIZATION.md).
/// Registration: the login page (URL with a one-time secret as "state") hands back
/// "code=...&amp;state=..."; the code is registered at nativeclientregistration together with the
/// public key of the peer's RSA key pair and a signature of the code made with that key. The answer
/// holds the client credentials AES-encrypted, the AES key and IV RSA-encrypted for this key pair,
/// and an authorization code that is exchanged for tokens at the token URI. With a silent
/// registration code in global.conf the code comes from there and no page is needed.
/// Tokens are refreshed before they expire; credentials are renewed within the renewal period.
/// When nothing is left to try, the connect dialog is shown and callers wait until it succeeds.
/// </summary>
internal sealed class PeerAuthorizationService : IPeerAuthorizationService
{
    private const string LoginPath = "publicapi/v1/nativeclientlogin";
    private const int AesIvLength = 16;

    /// <summary>
    /// A token this close to its expiration is refreshed instead of used.
    /// </summary>
    private static readonly TimeSpan TokenExpirationMargin = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Callers that start waiting within this time of the last opening do not open the dialog
    /// again; the background loops ask at nearly the same moment at start.
    /// </summary>
    private static readonly TimeSpan DialogReopenInterval = TimeSpan.FromSeconds(5);

    private static readonly TimeSpan CredentialsRenewalRetryInterval = TimeSpan.FromHours(1);

    private readonly IAuthorizationConfiguration authorizationConfiguration;
    private readonly IRegistrationConfiguration registrationConfiguration;
    private readonly IPeerConfiguration peerConfiguration;
    private readonly IGlobalConfiguration globalConfiguration;
    private readonly IUniflowOnlineRegistrationServer registrationServer;
    private readonly IAccessControlServer accessControlServer;
    private readonly INameService nameService;
    private readonly ILocalIPAddressesMonitor localIpAddressesMonitor;
    private readonly IDialogs dialogs;
    private readonly NLog.ILogger logger;

    private readonly SemaphoreSlim mutex = new(1, 1);

    private AuthorizationSecret? authorizationSecret;
    private string? pendingAuthorizationCode;
    private TaskCompletionSource? authorizationCompletion;
    private DateTime lastDialogOpening = DateTime.MinValue;
    private DateTime nextCredentialsRenewal = DateTime.MinValue;
    private bool silentRegistrationTried;

    public PeerAuthorizationService(
        IAuthorizationConfiguration authorizationConfiguration,
        IRegistrationConfiguration registrationConfiguration,
        IPeerConfiguration peerConfiguration,
        IGlobalConfiguration globalConfiguration,
        IUniflowOnlineRegistrationServer registrationServer,
        IAccessControlServer accessControlServer,
        INameService nameService,
        ILocalIPAddressesMonitor localIpAddressesMonitor,
        IDialogs dialogs,
        NLog.ILogger logger)
    {
        this.authorizationConfiguration = authorizationConfiguration.ThrowIfNull(nameof(authorizationConfiguration));
        this.registrationConfiguration = registrationConfiguration.ThrowIfNull(nameof(registrationConfiguration));
        this.peerConfiguration = peerConfiguration.ThrowIfNull(nameof(peerConfiguration));
        this.globalConfiguration = globalConfiguration.ThrowIfNull(nameof(globalConfiguration));
        this.registrationServer = registrationServer.ThrowIfNull(nameof(registrationServer));
        this.accessControlServer = accessControlServer.ThrowIfNull(nameof(accessControlServer));
        this.nameService = nameService.ThrowIfNull(nameof(nameService));
        this.localIpAddressesMonitor = localIpAddressesMonitor.ThrowIfNull(nameof(localIpAddressesMonitor));
        this.dialogs = dialogs.ThrowIfNull(nameof(dialogs));
        this.logger = logger.ThrowIfNull(nameof(logger));
    }

    public event FenriVo.SmartClient.Shared.Logic.Events.EventHandler<IAccessTokenSource, EventArgs>? HasAccessTokenChanged;

    public bool HasAccessToken => !string.IsNullOrEmpty(this.authorizationConfiguration.AccessToken);

    public AuthorizationRetrievalInformation GetAuthorizationRetrievalInformation()
    {
        // A new secret per call; only the latest one is accepted back.
        AuthorizationSecret secret = new(Base64Url(RandomNumberGenerator.GetBytes(32)));
        this.authorizationSecret = secret;

        UriBuilder builder = new(Uri.UriSchemeHttps, this.registrationConfiguration.ManagementServer)
        {
            Path = LoginPath,
            Query = "state=" + Uri.EscapeDataString(secret.Value),
        };

        return new AuthorizationRetrievalInformation
        {
            Secret = secret,
            AuthorizationUrl = new AuthorizationUrl(builder.Uri),
        };
    }

    public Task<Guid?> FindUserIdAsync(CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        return Task.FromResult(this.authorizationConfiguration.UserId);
    }

    public async Task<Guid> GetUserIdAsync(CancellationToken cancellationToken)
    {
        return await this.FindUserIdAsync(cancellationToken) ?? throw new UserNotFoundException();
    }

    /// <summary>
    /// Takes "code=...&amp;state=..." (also as the query or fragment of a URL), checks the state
    /// against the secret of the last retrieval information and registers the code.
    /// </summary>
    public async Task<bool> ProcessRetrievedAuthorizationDataAsync(string authorizationData, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(authorizationData))
        {
            this.logger.Warn("Authorization data is empty.");
            return false;
        }

        string query = authorizationData.Trim();
        int start = query.IndexOfAny(['?', '#']);
        var values = HttpUtility.ParseQueryString(start >= 0 ? query[(start + 1)..] : query);
        string? code = values["code"];
        string? state = values["state"];

        AuthorizationSecret? secret = this.authorizationSecret;
        if (string.IsNullOrEmpty(code) || state is null || secret is null
            || !CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(state), Encoding.UTF8.GetBytes(secret.Value)))
        {
            this.logger.Warn("Authorization data has no code or does not belong to the current authorization request.");
            return false;
        }

        await this.mutex.WaitAsync(cancellationToken);
        try
        {
            // The secret stays: the connect dialog's view model lives as long as the app and keeps
            // its URL for later connects.
            AuthorizationResponse response = await this.RegisterAsync(code, forceGetUser: true, cancellationToken);
            return this.ApplyAuthorizationResponse(response);
        }
        finally
        {
            this.mutex.Release();
        }
    }

    public async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken)
    {
        while (true)
        {
            Task authorized;
            await this.mutex.WaitAsync(cancellationToken);
            try
            {
                string? token = await this.TryObtainAccessTokenAsync(cancellationToken);
                if (token is not null)
                {
                    return token;
                }

                // Nothing left to try without the user: open the connect dialog and wait for it.
                this.authorizationCompletion ??= new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                authorized = this.authorizationCompletion.Task;
                if (DateTime.UtcNow - this.lastDialogOpening > DialogReopenInterval)
                {
                    this.logger.Info("Not authorized, opening the connect dialog.");
                    this.lastDialogOpening = DateTime.UtcNow;
                    this.dialogs.ShowConnectUFODialog();
                }
            }
            finally
            {
                this.mutex.Release();
            }

            await authorized.WaitAsync(cancellationToken);
        }
    }

    public async Task InvalidateAccessTokenAsync(CancellationToken cancellationToken)
    {
        await this.mutex.WaitAsync(cancellationToken);
        try
        {
            if (this.HasAccessToken)
            {
                // The refresh token stays, so the next request refreshes instead of asking the user.
                this.UpdateTokens(new PeerAuthorizationInfo
                {
                    AccessToken = null!,
                    AccessTokenExpiration = DateTime.MinValue,
                    RefreshToken = this.authorizationConfiguration.RefreshToken!,
                });
            }
        }
        finally
        {
            this.mutex.Release();
        }
    }

    /// <summary>
    /// Runs under the mutex. Returns null when only the user can authorize this peer.
    /// </summary>
    private async Task<string?> TryObtainAccessTokenAsync(CancellationToken cancellationToken)
    {
        string? accessToken = this.authorizationConfiguration.AccessToken;
        if (!string.IsNullOrEmpty(accessToken)
            && this.authorizationConfiguration.AccessTokenExpiration.ToUniversalTime() - TokenExpirationMargin > DateTime.UtcNow)
        {
            await this.RenewCredentialsIfDueAsync(accessToken, cancellationToken);
            return this.authorizationConfiguration.AccessToken;
        }

        if (!string.IsNullOrEmpty(this.authorizationConfiguration.RefreshToken) && this.HasCredentials())
        {
            try
            {
                return await this.RequestTokensAsync(new Dictionary<string, string>
                {
                    { "grant_type", "refresh_token" },
                    { "refresh_token", this.authorizationConfiguration.RefreshToken },
                }, cancellationToken);
            }
            catch (RemoteServerException exception) when (ReadOisError(exception)?.RequiresReauthentication == true)
            {
                this.logger.Warn($"Refresh token was refused ({ReadOisError(exception)!.Error}), authorization is needed again.");
                this.ClearTokens();
            }
        }

        if (this.pendingAuthorizationCode is null
            && !this.silentRegistrationTried
            && !this.peerConfiguration.ManualAuthorization
            && !string.IsNullOrWhiteSpace(this.globalConfiguration.SilentUserRegistrationCode))
        {
            this.silentRegistrationTried = true;
            try
            {
                this.logger.Info("Registering silently with the registration code of the global configuration.");
                AuthorizationResponse response = await this.RegisterAsync(this.globalConfiguration.SilentUserRegistrationCode, forceGetUser: false, cancellationToken);
                this.ApplyAuthorizationResponse(response);
            }
            catch (Exception exception) when (exception is not OperationCanceledException)
            {
                this.logger.Warn(exception, $"Silent registration failed: {exception.Message}");
            }
        }

        if (this.pendingAuthorizationCode is not null && this.HasCredentials())
        {
            string code = this.pendingAuthorizationCode;
            // A code is used once, whether the exchange works or not.
            this.pendingAuthorizationCode = null;
            return await this.RequestTokensAsync(new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "code", code },
                { "redirect_uri", this.authorizationConfiguration.RedirectUri?.AbsoluteUri ?? string.Empty },
            }, cancellationToken);
        }

        return null;
    }

    /// <summary>
    /// Asks for new credentials once the current ones expire within the configured renewal period.
    /// A failure keeps the current credentials and is retried an hour later.
    /// </summary>
    private async Task RenewCredentialsIfDueAsync(string accessToken, CancellationToken cancellationToken)
    {
        if (this.authorizationConfiguration.CredentialsExpiration.ToUniversalTime() > this.peerConfiguration.CredentialsRenewalTime.ToUniversalTime()
            || DateTime.UtcNow < this.nextCredentialsRenewal)
        {
            return;
        }

        this.nextCredentialsRenewal = DateTime.UtcNow + CredentialsRenewalRetryInterval;
        try
        {
            this.logger.Info("Credentials expire soon, requesting new credentials.");
            AuthorizationResponse response = await this.registrationServer.SendRefreshAuthorizationRequestAsync(accessToken, cancellationToken);
            if (this.ApplyAuthorizationResponse(response))
            {
                string code = this.pendingAuthorizationCode!;
                this.pendingAuthorizationCode = null;
                await this.RequestTokensAsync(new Dictionary<string, string>
                {
                    { "grant_type", "authorization_code" },
                    { "code", code },
                    { "redirect_uri", this.authorizationConfiguration.RedirectUri?.AbsoluteUri ?? string.Empty },
                }, cancellationToken);
            }
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            this.logger.Warn(exception, $"Renewing the credentials failed: {exception.Message}");
        }
    }

    private async Task<AuthorizationResponse> RegisterAsync(string code, bool forceGetUser, CancellationToken cancellationToken)
    {
        using RSA rsa = this.GetKeyPair();
        RSAParameters publicKey = rsa.ExportParameters(false);
        string signature = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(code), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        string ipAddress = this.localIpAddressesMonitor.Addresses
            .OrderBy(address => address.AddressFamily == AddressFamily.InterNetwork ? 0 : 1)
            .FirstOrDefault()?.ToString() ?? string.Empty;

        SilentRegistrationRequest request = new(
            this.nameService.UserName,
            Convert.ToBase64String(publicKey.Modulus!),
            Convert.ToBase64String(publicKey.Exponent!),
            this.nameService.FQDN,
            ipAddress);

        return await this.registrationServer.SendSilentRegistrationRequestAsync(code, signature, forceGetUser, request, cancellationToken);
    }

    /// <summary>
    /// Decrypts the credentials and stores them with the code to exchange; false when the answer
    /// is incomplete or its credentials are not valid.
    /// </summary>
    private bool ApplyAuthorizationResponse(AuthorizationResponse response)
    {
        if (!response.IsValid)
        {
            this.logger.Warn("Authorization response is incomplete.");
            return false;
        }

        using RSA rsa = this.GetKeyPair();
        byte[] keyAndIv = rsa.DecryptFromBase64String(response.EncryptedAesKey!, RSAEncryptionPadding.OaepSHA256);
        using Aes aes = Aes.Create();
        aes.Key = keyAndIv[..^AesIvLength];
        aes.IV = keyAndIv[^AesIvLength..];
        string json = aes.DecryptString(Convert.FromBase64String(response.EncryptedData!));

        PeerCredentialsInfo? credentials = JsonConvert.DeserializeObject<PeerCredentialsInfo>(json);
        if (credentials is null)
        {
            return false;
        }

        credentials.TokenUri = new Uri(response.TokenUri!);
        credentials.RedirectUri = new Uri(response.RedirectUri!);
        credentials.UserId = response.UserId;
        if (!credentials.IsValid)
        {
            this.logger.Warn("Authorization response holds no valid credentials.");
            return false;
        }

        this.authorizationConfiguration.UpdatePeerCredentials(credentials);
        this.pendingAuthorizationCode = response.AuthorizationCode;
        this.logger.Info($"Received credentials for client '{credentials.ClientID}', user '{credentials.UserId?.ToString() ?? "none"}', valid until {credentials.CredentialsExpiration:u}.");
        return true;
    }

    private async Task<string> RequestTokensAsync(Dictionary<string, string> grant, CancellationToken cancellationToken)
    {
        grant.Add("client_id", this.authorizationConfiguration.ClientId!);
        grant.Add("client_secret", this.authorizationConfiguration.ClientSecret!);
        grant.Add("scope", this.authorizationConfiguration.Scope ?? string.Empty);

        AccessTokenResponse response = await this.accessControlServer.RequestAccessTokenAsync(new FormDataCollection(grant), cancellationToken);
        if (string.IsNullOrEmpty(response.AccessToken))
        {
            throw new InvalidOperationException("The token response holds no access token.");
        }

        this.UpdateTokens(new PeerAuthorizationInfo
        {
            AccessToken = response.AccessToken,
            // A refresh response without a new refresh token keeps the old one.
            RefreshToken = string.IsNullOrEmpty(response.RefreshToken) ? this.authorizationConfiguration.RefreshToken! : response.RefreshToken,
            AccessTokenExpiration = response.ExpiresIn > 0 ? DateTime.UtcNow.AddSeconds(response.ExpiresIn) : DateTime.SpecifyKind(DateTime.MaxValue, DateTimeKind.Utc),
        });
        this.logger.Info($"Obtained access token ({grant["grant_type"]}), valid for {response.ExpiresIn} s.");

        // Wakes the callers waiting for the connect dialog.
        this.authorizationCompletion?.TrySetResult();
        this.authorizationCompletion = null;
        return response.AccessToken;
    }

    private bool HasCredentials()
        => !string.IsNullOrEmpty(this.authorizationConfiguration.ClientId)
            && !string.IsNullOrEmpty(this.authorizationConfiguration.ClientSecret)
            && this.authorizationConfiguration.TokenUri is not null;

    private void ClearTokens()
        => this.UpdateTokens(new PeerAuthorizationInfo
        {
            AccessToken = null!,
            RefreshToken = null!,
            AccessTokenExpiration = DateTime.MinValue,
        });

    private void UpdateTokens(PeerAuthorizationInfo info)
    {
        bool hadAccessToken = this.HasAccessToken;
        this.authorizationConfiguration.UpdateTokens(info);
        if (hadAccessToken != this.HasAccessToken)
        {
            this.HasAccessTokenChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The key pair is made on first use with the configured key length and kept in the
    /// authorization configuration.
    /// </summary>
    private RSA GetKeyPair()
    {
        if (this.authorizationConfiguration.KeyPair.IsNull())
        {
            using RSA created = RSA.Create((int)this.peerConfiguration.AuthorizationKeyLength);
            this.authorizationConfiguration.UpdateRsaParameters(created.ExportParameters(true));
        }

        RSA rsa = RSA.Create();
        rsa.ImportParameters(this.authorizationConfiguration.KeyPair);
        return rsa;
    }

    private static OisError? ReadOisError(RemoteServerException exception)
    {
        try
        {
            return string.IsNullOrEmpty(exception.RawError) ? null : JsonConvert.DeserializeObject<OisError>(exception.RawError);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static string Base64Url(byte[] bytes)
        => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
