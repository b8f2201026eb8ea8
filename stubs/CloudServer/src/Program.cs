// Stand-in for the cloud print service the client talks to (management API, registration and
// tokens, blob storage, emergency-mode status, resource catalog, package updates and the
// web-submission server); the sign-in design is in ../AUTHORIZATION.md.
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

X509Certificate2 certificate = LoadCertificate();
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

// The server certificate for localhost that stubs/setup made and this machine trusts.
static X509Certificate2 LoadCertificate()
{
  using X509Certificate2 loaded = X509Certificate2.CreateFromPemFile("/etc/smartclient-standin/cloud.crt", "/etc/smartclient-standin/cloud.key");
  return X509CertificateLoader.LoadPkcs12(loaded.Export(X509ContentType.Pfx), null);
}
