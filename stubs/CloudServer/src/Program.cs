// Stand-in for the cloud print service the client talks to (management API, registration and
// tokens, blob storage, emergency-mode status, resource catalog, package updates and the
// web-submission server); the sign-in design is in ../AUTHORIZATION.md.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CloudServer;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Configuration.AddEnvironmentVariables("CLOUDSERVER_");
builder.Logging.ClearProviders();
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);

if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
  builder.WebHost.UseUrls("https://localhost:443");
}

X509Certificate2 certificate = CreateCertificate();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = certificate));

CloudState cloud = new(builder.Configuration);
WebApplication app = builder.Build();

// One console line per request: method, path, status and what the handler noted.
app.Use(async (context, next) =>
{
  try
  {
    await next(context);
  }
  catch (Exception exception)
  {
    if (!context.Response.HasStarted)
    {
      context.Response.StatusCode = StatusCodes.Status500InternalServerError;
    }
    CloudState.Note(context, "error: " + exception.Message);
  }
  Console.WriteLine($"{DateTime.Now:HH:mm:ss} {context.Request.Method} {context.Request.Path} -> {context.Response.StatusCode}{context.Items["facts"]}");
});

app.MapAuthorization(cloud);
app.MapApi(cloud);
app.MapServices(cloud);

app.Lifetime.ApplicationStarted.Register(() =>
{
  Console.WriteLine($"Cloud stand-in listening on {string.Join(", ", app.Urls)}");
  Console.WriteLine($"Data folder (jobs, blobs, uploads): {cloud.DataFolder.FullName}");
  Console.WriteLine($"Devices from {cloud.DevicesFile}; emergency mode {(cloud.EmergencyMinutes > 0 ? $"on for {cloud.EmergencyMinutes} min" : "off")}; update package {cloud.UpdatePackage?.FullName ?? "none"}");
});
app.Run();

// Self-signed server certificate for localhost, made fresh at every start.
static X509Certificate2 CreateCertificate()
{
  using RSA key = RSA.Create(2048);
  CertificateRequest request = new("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
  SubjectAlternativeNameBuilder names = new();
  names.AddDnsName("localhost");
  names.AddIpAddress(IPAddress.Loopback);
  names.AddIpAddress(IPAddress.IPv6Loopback);
  request.CertificateExtensions.Add(names.Build());
  request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
  using X509Certificate2 created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
  return X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);
}
