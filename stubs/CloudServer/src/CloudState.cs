// Stand-in for the cloud print service: its start options and in-memory state (users, clients,
// tokens, peers, blobs, submissions), shared by the route files.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CloudServer;

/// <summary>
/// Builds its start options from configuration and loads the device JSON file, throwing if that
/// file is missing or unreadable. It holds every table the route files share in concurrent
/// dictionaries, so all state lasts only as long as the process. Expiry is checked by the readers
/// rather than by removal: for example, Authenticate refuses an expired access token without
/// deleting it. CreateAuthorizationResponse registers a client and stores a ten-minute
/// authorization code for the token endpoint. It encrypts the credentials JSON with a fresh AES-256
/// key and IV, then encrypts that key and IV together with the client's public key under
/// RSA-OAEP-SHA256. A valid lockedDevice option seeds one open exclusive forwarding job.
/// </summary>
internal sealed record LoginCode(string UserName, Guid UserId, string State, DateTime Expires);

internal sealed record Client(string Id, string Secret, string Scope, Guid? UserId, byte[] Modulus, byte[] Exponent, DateTime Expires);

internal sealed record AuthorizationCode(string ClientId, string RedirectUri, DateTime Expires);

internal sealed record Session(string ClientId, Guid? UserId, DateTime Expires);

internal sealed record PeerRecord(Guid Id, string? User, string? Host, string? Ip, string? LocationId);

internal sealed record ForwardingJob(Guid DeviceId, bool Exclusive, string BlobPath, bool Open);

internal sealed record PublicPrintSubmission(string Identifier, string BlobPath, int MaximumSize);

internal sealed record WebSubmissionApp(string PublicKeyPem, bool Approved, string? Token);

internal sealed record WebSubmissionUpload(string Name, string Pages, string Path, long Length);

internal sealed class CloudState
{
  public const string ClientType = "SmartClientForMac";
  public const string Scope = "smartclient";
  public const int MaximumPublicPrintSize = 100 * 1024 * 1024;

  public CloudState(IConfiguration configuration)
  {
    this.DevicesFile = configuration["devices"] ?? Path.Combine(AppContext.BaseDirectory, "devices.json");
    this.Devices = JsonNode.Parse(File.ReadAllText(this.DevicesFile))!.AsObject();
    this.DataFolder = Directory.CreateDirectory(configuration["data"]
      ?? Path.Combine(Path.GetTempPath(), $"cloudserver-{DateTime.Now:yyyyMMdd-HHmmss}"));
    this.EmergencyMinutes = configuration.GetValue("emergency", 0);
    this.EmergencyMode = configuration["emergencyMode"] ?? "OnlyLocal";
    this.EmergencyInterval = configuration.GetValue("emergencyInterval", 1);
    this.RefuseSignatures = configuration.GetValue("refuseSignatures", false);
    this.NoHelp = configuration.GetValue("noHelp", false);
    this.DiagnosticsLogging = configuration.GetValue("diagnosticsLogging", false);
    this.PublicSignup = configuration.GetValue("publicSignup", false);
    this.UpdatePackage = FindUpdatePackage(configuration["update"]);
    this.UpdateVersion = configuration["updateVersion"];
    if (this.UpdatePackage is not null && string.IsNullOrEmpty(this.UpdateVersion))
    {
      throw new InvalidOperationException("--update needs --updateVersion.");
    }
    this.AllowPrivilegeElevation = configuration.GetValue("allowPrivilegeElevation", true);
    this.UpdateSilentlyAfter = configuration.GetValue<int?>("updateSilentlyAfter");
    this.RegistrationCode = configuration["registrationCode"];
    this.TokenLifetime = configuration.GetValue("tokenLifetime", 3600);
    this.CredentialsLifetime = configuration.GetValue("credentialsLifetime", 365);
    // --lockedDevice=<id>: another release holds the device (an open exclusive forwarding job).
    if (Guid.TryParse(configuration["lockedDevice"], out Guid lockedDevice))
    {
      this.ForwardingJobs[Guid.NewGuid()] = new ForwardingJob(lockedDevice, true, string.Empty, true);
    }
  }

  public string DevicesFile { get; }
  public JsonObject Devices { get; }
  public DirectoryInfo DataFolder { get; }
  public int EmergencyMinutes { get; }
  public DateTime StartTime { get; } = DateTime.UtcNow;
  public string EmergencyMode { get; }
  public int EmergencyInterval { get; }
  public string EmergencyKey { get; } = NewSecret();
  public bool RefuseSignatures { get; }
  public bool NoHelp { get; }
  public bool DiagnosticsLogging { get; }
  public bool PublicSignup { get; }
  public FileInfo? UpdatePackage { get; }
  public string? UpdateVersion { get; }
  public bool AllowPrivilegeElevation { get; }
  public int? UpdateSilentlyAfter { get; }
  public string? RegistrationCode { get; }
  public int TokenLifetime { get; }
  public int CredentialsLifetime { get; }
  public string TenantSerial { get; } = "TE" + RandomNumberGenerator.GetInt32(10_000_000, 99_999_999);

  public ConcurrentDictionary<string, Guid> Users { get; } = new(StringComparer.OrdinalIgnoreCase);
  public ConcurrentDictionary<string, LoginCode> LoginCodes { get; } = new();
  public ConcurrentDictionary<string, Client> Clients { get; } = new();
  public ConcurrentDictionary<string, AuthorizationCode> AuthorizationCodes { get; } = new();
  public ConcurrentDictionary<string, Session> AccessTokens { get; } = new();
  public ConcurrentDictionary<string, string> RefreshTokens { get; } = new();
  public ConcurrentDictionary<Guid, PeerRecord> Peers { get; } = new();
  /// <summary>Shared access signatures: signature → blob path or container prefix it grants.</summary>
  public ConcurrentDictionary<string, string> Signatures { get; } = new();
  public ConcurrentDictionary<Guid, ForwardingJob> ForwardingJobs { get; } = new();
  public ConcurrentDictionary<string, PublicPrintSubmission> PublicPrintSubmissions { get; } = new();
  public ConcurrentDictionary<string, DateTime> UpdateTokens { get; } = new();
  public ConcurrentDictionary<string, WebSubmissionApp> WebSubmissionApps { get; } = new();
  public ConcurrentDictionary<string, WebSubmissionUpload> WebSubmissionUploads { get; } = new(StringComparer.OrdinalIgnoreCase);

  public int EmergencyMinutesLeft
    => (int)Math.Max(0, Math.Ceiling((this.StartTime.AddMinutes(this.EmergencyMinutes) - DateTime.UtcNow).TotalMinutes));

  public static string NewSecret(int length = 24) => Convert.ToHexString(RandomNumberGenerator.GetBytes(length)).ToLowerInvariant();

  public static string BaseUrl(HttpRequest request) => $"{request.Scheme}://{request.Host}";

  public static void Note(HttpContext context, string fact) => context.Items["facts"] = $"{context.Items["facts"]} {fact}";

  public static IResult Error(int status, string message) => Results.Json(new { Message = message }, statusCode: status);

  public Session? Authenticate(HttpRequest request)
  {
    string? header = request.Headers.Authorization;
    if (header is null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
      || !this.AccessTokens.TryGetValue(header["Bearer ".Length..].Trim(), out Session? session))
    {
      return null;
    }
    return session.Expires > DateTime.UtcNow ? session : null;
  }

  /// <summary>
  /// New client credentials for the given public key, encrypted the way the client's
  /// PeerAuthorizationService decrypts them, plus an authorization code for the token endpoint.
  /// </summary>
  public object CreateAuthorizationResponse(HttpRequest request, byte[] modulus, byte[] exponent, Guid? userId)
  {
    Client client = new(Guid.NewGuid().ToString("N"), NewSecret(32), Scope, userId, modulus, exponent, DateTime.UtcNow.AddDays(this.CredentialsLifetime));
    this.Clients[client.Id] = client;
    string redirectUri = BaseUrl(request) + "/publicapi/v1/nativeclientlogin";
    string code = NewSecret();
    this.AuthorizationCodes[code] = new AuthorizationCode(client.Id, redirectUri, DateTime.UtcNow.AddMinutes(10));

    string credentials = JsonSerializer.Serialize(new
    {
      ClientID = client.Id,
      ClientSecret = client.Secret,
      CredentialsExpireTicks = client.Expires.ToFileTimeUtc(),
      Scope = client.Scope,
    });
    using Aes aes = Aes.Create();
    aes.KeySize = 256;
    aes.GenerateKey();
    aes.GenerateIV();
    byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(credentials), aes.IV, PaddingMode.PKCS7);
    using RSA rsa = RSA.Create();
    rsa.ImportParameters(new RSAParameters { Modulus = modulus, Exponent = exponent });
    byte[] key = rsa.Encrypt([.. aes.Key, .. aes.IV], RSAEncryptionPadding.OaepSHA256);

    return new
    {
      Key = Convert.ToBase64String(key),
      Data = Convert.ToBase64String(data),
      TokenUri = BaseUrl(request) + "/publicapi/v1/token",
      Code = code,
      RedirectUri = redirectUri,
      UserId = userId,
    };
  }

  /// <summary>
  /// A URL granting write access to one blob (or, with a trailing slash, a container) through a
  /// fresh signature that the blob routes check.
  /// </summary>
  public string CreateBlobSignature(string path)
  {
    string signature = NewSecret();
    this.Signatures[signature] = path;
    return $"?sv=2020-06-12&sp=cw&sig={signature}";
  }

  public FileInfo BlobFile(string path) => new(Path.Combine(this.DataFolder.FullName, "blobs", path));

  public IEnumerable<JsonObject> Printers => this.Devices["Printers"]?.AsArray().OfType<JsonObject>() ?? [];

  private static FileInfo? FindUpdatePackage(string? path)
  {
    if (string.IsNullOrEmpty(path))
    {
      return null;
    }
    // A folder offers its newest file.
    return Directory.Exists(path)
      ? new DirectoryInfo(path).GetFiles().OrderByDescending(file => file.LastWriteTimeUtc).FirstOrDefault()
        ?? throw new InvalidOperationException($"Update folder '{path}' is empty.")
      : new FileInfo(path) is { Exists: true } file ? file : throw new FileNotFoundException("Update package not found.", path);
  }
}
