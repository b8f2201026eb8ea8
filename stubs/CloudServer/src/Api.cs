// Stand-in for the cloud print service's authenticated management API (https://{host}/api/...),
// answering the calls of the client's UniflowOnlineAuthenticatedServer and registration server.
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace CloudServer;

internal sealed record ForwardingJobRequest(Guid DeviceId, bool RequireExclusiveReleaseMode);

internal sealed record ReadinessRequest(Guid DeviceId, string? Status);

internal sealed record PublicPrintRequest(string? EmailOrCardNumber);

internal static class Api
{
  public static void MapApi(this WebApplication app, CloudState cloud)
  {
    // Every /api call carries the client type and a bearer token from the token endpoint.
    RouteGroupBuilder api = app.MapGroup("/api").AddEndpointFilter(async (invocation, next) =>
    {
      HttpContext context = invocation.HttpContext;
      if (context.Request.Headers["X-ClientType"] != CloudState.ClientType)
      {
        return CloudState.Error(400, $"X-ClientType must be {CloudState.ClientType}.");
      }
      Session? session = cloud.Authenticate(context.Request);
      if (session is null)
      {
        CloudState.Note(context, "no valid bearer token");
        return CloudState.Error(401, "Invalid or expired access token.");
      }
      context.Items["session"] = session;
      return await next(invocation);
    });

    api.MapGet("v1/registration/newcredentials", (HttpContext context) =>
    {
      Client client = cloud.Clients[SessionOf(context).ClientId];
      CloudState.Note(context, $"new credentials for the key of client {client.Id}");
      return Results.Json(cloud.CreateAuthorizationResponse(context.Request, client.Modulus, client.Exponent, client.UserId));
    });

    api.MapPost("v1/services/peers", Task<IResult> (HttpContext context) => RegisterPeerAsync(context, cloud));

    api.MapGet("v1/printermonitoringconfiguration", () => Results.Json(cloud.Devices["PrinterMonitoring"]?.DeepClone()));

    api.MapMethods("v1/budget/users/current", ["HEAD"], ()
      => Results.StatusCode(cloud.Devices["BudgetEnabled"]?.GetValue<bool>() == true ? 200 : 404));

    // No universal output queue section in the devices file means the feature is not licensed.
    api.MapGet("v1/devices/universaloutputqueue/configuration/nativeclient", ()
      => cloud.Devices["UniversalOutputQueue"] is JsonObject configuration
        ? Results.Json(configuration.DeepClone())
        : CloudState.Error(403, "Universal output queue is disabled."));

    api.MapGet("v1/devices/universaloutputqueue/printers", (int? limit) => Printers(cloud, limit, _ => true));
    api.MapGet("v1/devices/universaloutputqueue/printers/ipppdf", (int? limit)
      => Printers(cloud, limit, printer => !string.IsNullOrEmpty((string?)printer["IppPrinterUri"])));
    api.MapGet("v1/devices/universaloutputqueue/printers/mailboxpdf", (int? limit)
      => Printers(cloud, limit, printer => printer["CpcaMailbox"] is not null));

    api.MapPost("v1/accounting/upload", async (HttpContext context, JsonElement request) =>
    {
      Guid id = Guid.NewGuid();
      FileInfo file = new(Path.Combine(cloud.DataFolder.FullName, "accounting", $"{id:N}.json"));
      file.Directory!.Create();
      await File.WriteAllTextAsync(file.FullName, request.GetRawText());
      JsonElement info = request.TryGetProperty("JobInfo", out JsonElement jobInfo) ? jobInfo : default;
      CloudState.Note(context, $"accounting record for job '{Text(info, "JobName")}' on '{Text(info, "PrinterName")}' stored at {file.FullName}");
      return Results.Json(new { Id = id });
    });

    api.MapPost("v1/smartclient/printjob/{userId}", async (HttpContext context, string userId) =>
    {
      if (!Guid.TryParse(userId, out Guid user) || SessionOf(context).UserId != user)
      {
        return CloudState.Error(403, "The job's user is not the user of the access token.");
      }

      IFormCollection form = await context.Request.ReadFormAsync();
      if (form.Files["filecontent"] is not IFormFile content)
      {
        return CloudState.Error(400, "The filecontent part is missing.");
      }

      DirectoryInfo folder = Directory.CreateDirectory(Path.Combine(cloud.DataFolder.FullName, "jobs", user.ToString("N")));
      string name = Path.Combine(folder.FullName, $"{DateTime.Now:yyyyMMdd-HHmmss}-{Guid.NewGuid():N}");
      await using (FileStream stream = File.Create(name + ".pdf"))
      {
        await content.CopyToAsync(stream);
      }
      await File.WriteAllTextAsync(name + ".metadata.json", await PartAsync(form, "metadata"));
      await File.WriteAllTextAsync(name + ".finishings.json", await PartAsync(form, "finishings"));
      CloudState.Note(context, $"secure print job of user {user} stored at {name}.pdf ({content.Length} bytes)");
      return Results.Json(new { });
    });

    api.MapPost("v1/devices/universaloutputqueue/print/forwardingjob", (HttpContext context, ForwardingJobRequest request) =>
    {
      if (FindPrinter(cloud, request.DeviceId) is null)
      {
        return CloudState.Error(404, "Unknown device.");
      }

      lock (cloud.ForwardingJobs)
      {
        if (cloud.ForwardingJobs.Values.Any(job => job.Open && job.DeviceId == request.DeviceId && (job.Exclusive || request.RequireExclusiveReleaseMode)))
        {
          CloudState.Note(context, $"device {request.DeviceId} is locked by an open job");
          return CloudState.Error(409, "The printer is locked by another job.");
        }

        Guid jobId = Guid.NewGuid();
        string path = $"zerotrust/{jobId:N}.pdf";
        cloud.ForwardingJobs[jobId] = new ForwardingJob(request.DeviceId, request.RequireExclusiveReleaseMode, path, true);
        CloudState.Note(context, $"zero trust job {jobId} for device {request.DeviceId} created");
        return Results.Json(new { JobId = jobId, BlobWriteSasUrl = $"{CloudState.BaseUrl(context.Request)}/blob/{path}{cloud.CreateBlobSignature(path)}" });
      }
    });

    api.MapPost("v1/devices/universaloutputqueue/print/forwardingjob/{jobId}/spoolfilereadiness", (HttpContext context, string jobId, ReadinessRequest request) =>
    {
      if (!Guid.TryParse(jobId, out Guid id) || !cloud.ForwardingJobs.TryGetValue(id, out ForwardingJob? job) || !job.Open)
      {
        return CloudState.Error(404, "Unknown or finished job.");
      }
      if (job.DeviceId != request.DeviceId)
      {
        return CloudState.Error(400, "The job belongs to another device.");
      }

      FileInfo blob = cloud.BlobFile(job.BlobPath);
      bool completed = request.Status == "Completed";
      if (completed && !blob.Exists)
      {
        return CloudState.Error(400, "The spool file was not uploaded.");
      }

      cloud.ForwardingJobs[id] = job with { Open = false };
      CloudState.Note(context, completed
        ? $"zero trust job {id} ready for device '{(string?)FindPrinter(cloud, job.DeviceId)?["Name"]}': {blob.FullName} ({blob.Length} bytes)"
        : $"zero trust job {id} failed on the client ({request.Status})");
      return Results.Json(new { });
    });

    api.MapPost("v1/smartclient/publicprint/submission", (HttpContext context, PublicPrintRequest request) =>
    {
      // Any e-mail address or card number (digits) names a user; other text names nobody.
      string identifier = request.EmailOrCardNumber?.Trim() ?? string.Empty;
      if (!MailAddress.TryCreate(identifier, out _) && (identifier.Length == 0 || !identifier.All(char.IsAsciiDigit)))
      {
        CloudState.Note(context, $"no user for '{identifier}'");
        return CloudState.Error(404, "No user has this e-mail address or card number.");
      }

      string submissionId = Guid.NewGuid().ToString("N");
      string path = $"publicprint/{submissionId}.pdf";
      cloud.PublicPrintSubmissions[submissionId] = new PublicPrintSubmission(identifier, path, CloudState.MaximumPublicPrintSize);
      CloudState.Note(context, $"public print submission {submissionId} for '{identifier}'");
      return Results.Json(new
      {
        SubmissionId = submissionId,
        MaximumSubmissionSize = CloudState.MaximumPublicPrintSize,
        SubmissionUploadRequest = new
        {
          Url = $"{CloudState.BaseUrl(context.Request)}/blob/{path}{cloud.CreateBlobSignature(path)}",
          Verb = "PUT",
          Headers = new { Values = new Dictionary<string, string> { ["x-ms-blob-type"] = "BlockBlob", ["x-ms-version"] = "2020-06-12" } },
        },
      });
    });

    api.MapPost("v1/smartclient/publicprint/submission/{id}/finish", async (HttpContext context, string id, JsonElement request) =>
    {
      if (!cloud.PublicPrintSubmissions.TryGetValue(id, out PublicPrintSubmission? submission))
      {
        return CloudState.Error(404, "Unknown submission.");
      }
      FileInfo blob = cloud.BlobFile(submission.BlobPath);
      if (!blob.Exists)
      {
        return CloudState.Error(400, "The file was not uploaded.");
      }
      if (blob.Length > submission.MaximumSize)
      {
        CloudState.Note(context, $"public print file too large ({blob.Length} bytes)");
        return CloudState.Error(413, "The file is too large.");
      }

      cloud.PublicPrintSubmissions.TryRemove(id, out _);
      await File.WriteAllTextAsync(blob.FullName + ".finish.json", request.GetRawText());
      CloudState.Note(context, $"public print job '{Text(request, "JobName")}' for '{submission.Identifier}' stored at {blob.FullName} ({blob.Length} bytes)");
      return Results.Json(new { });
    });

    api.MapGet("v1/diagnostics", () => Results.Json(new { IsLoggingEnabled = cloud.DiagnosticsLogging }));

    api.MapGet("v1/diagnostics/uploadinformation", (HttpContext context) => Results.Json(new
    {
      BlobContainerUrl = $"{CloudState.BaseUrl(context.Request)}/blob/diagnostics/",
      SharedAccessSignature = cloud.CreateBlobSignature("diagnostics/"),
    }));

    api.MapGet("v2/packageupdate/smartclient/mac/version", (HttpContext context, string? installerid, string? packageversion) =>
    {
      if (cloud.UpdatePackage is null || !IsNewer(cloud.UpdateVersion!, packageversion))
      {
        CloudState.Note(context, $"version {packageversion} is up to date");
        return Results.Json(new { IsUpToDate = true });
      }
      if (!Guid.TryParse(installerid, out Guid installerId))
      {
        return CloudState.Error(400, "installerid is missing.");
      }

      using FileStream stream = cloud.UpdatePackage.OpenRead();
      CloudState.Note(context, $"offering version {cloud.UpdateVersion} to version {packageversion}");
      return Results.Json(new
      {
        IsUpToDate = false,
        UpdatePackage = new
        {
          InstallerId = installerId,
          PackageVersion = cloud.UpdateVersion,
          Sha256 = Convert.ToBase64String(SHA256.HashData(stream)),
          CreationTimeStamp = cloud.UpdatePackage.LastWriteTimeUtc.ToString("yyyyMMddHHmmss"),
        },
        AllowPrivilegeElevation = cloud.AllowPrivilegeElevation,
        UpdateSilently = cloud.UpdateSilentlyAfter is not null,
        AutomaticUpdateDelay = TimeSpan.FromMinutes(cloud.UpdateSilentlyAfter ?? 0),
      });
    });

    api.MapGet("v2/packageupdate/smartclient/mac/token/{installerId}", (HttpContext context, string installerId, string? packageversion) =>
    {
      if (cloud.UpdatePackage is null || packageversion != cloud.UpdateVersion)
      {
        return CloudState.Error(404, "No such package.");
      }
      string token = CloudState.NewSecret();
      cloud.UpdateTokens[token] = DateTime.UtcNow.AddMinutes(5);
      CloudState.Note(context, $"transaction token for version {packageversion}");
      return Results.Json(new { TransactionToken = token, ExpiresIn = 300 });
    });

    api.MapGet("v2/packageupdate/smartclient/mac/download/{installerId}", (HttpContext context, string installerId, string? packageversion) =>
    {
      if (cloud.UpdatePackage is null || packageversion != cloud.UpdateVersion)
      {
        return CloudState.Error(404, "No such package.");
      }
      string? token = context.Request.Headers["X-TransactionToken"];
      if (token is null || !cloud.UpdateTokens.TryRemove(token, out DateTime expires) || expires < DateTime.UtcNow)
      {
        return CloudState.Error(403, "Invalid transaction token.");
      }
      CloudState.Note(context, $"sending {cloud.UpdatePackage.FullName} ({cloud.UpdatePackage.Length} bytes)");
      return Results.File(cloud.UpdatePackage.FullName, "application/octet-stream", cloud.UpdatePackage.Name);
    });

    api.MapGet("v1/manualemergencymode/settings", (HttpContext context) => Results.Json(new
    {
      StatusUrl = $"{CloudState.BaseUrl(context.Request)}/emergency/status",
      AuthorizationHeader = new { Name = "X-Emergency-Key", Value = cloud.EmergencyKey },
      IntervalInMinutes = cloud.EmergencyInterval,
    }));

    api.MapGet("v1/identityproviders/emaillogin/publicsignup", (HttpContext context) => Results.Json(new
    {
      IsEnabled = cloud.PublicSignup,
      Uri = cloud.PublicSignup ? $"{CloudState.BaseUrl(context.Request)}/signup" : null,
    }));
  }

  private static Session SessionOf(HttpContext context) => (Session)context.Items["session"]!;

  /// <summary>
  /// Reads the peers request (XML without namespaces, as the client's XmlSerializer writes it),
  /// keeps the peer and answers with its id, location and tenant.
  /// </summary>
  private static async Task<IResult> RegisterPeerAsync(HttpContext context, CloudState cloud)
  {
    XDocument document = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
    XElement? peer = document.Root?.Name == "momservices" ? document.Root.Element("peer") : null;
    if (peer is null)
    {
      return CloudState.Error(400, "Expected <momservices> with a <peer>.");
    }

    string? Parameter(string name) => peer.Elements("parameter").FirstOrDefault(parameter => (string?)parameter.Attribute("name") == name)?.Value;

    Guid.TryParse((string?)peer.Attribute("id"), out Guid id);
    if (id == Guid.Empty)
    {
      id = Guid.NewGuid();
    }

    // The chosen location stays until the client resets it or picks another known one.
    JsonArray locations = cloud.Devices["Locations"]?.AsArray() ?? [];
    string? locationId = cloud.Peers.TryGetValue(id, out PeerRecord? previous) ? previous.LocationId : null;
    if (Parameter("location-lookup-enforced") is not null)
    {
      locationId = null;
    }
    string? requested = Parameter("manualgroupoverwrite");
    if (requested is not null)
    {
      locationId = locations.Any(location => (string?)location?["Id"] == requested) ? requested : null;
    }
    string? locationName = (string?)locations.FirstOrDefault(location => locationId is not null && (string?)location?["Id"] == locationId)?["Name"];

    PeerRecord record = new(id, Parameter("user"), Parameter("host"), Parameter("ip"), locationId);
    cloud.Peers[id] = record;
    int endpoints = document.Root!.Elements("service").Elements("endpoint").Count();
    CloudState.Note(context, $"peer registered with id {id}: host '{record.Host}', user '{record.User}', ip {record.Ip}, location '{locationName}', {endpoints} service endpoints");

    XElement response = new("peer",
      new XAttribute("id", id),
      new XAttribute("groupname", locationName ?? string.Empty),
      new XAttribute("tenantserial", cloud.TenantSerial),
      new XAttribute("mgmtservers", context.Request.Host.Host),
      new XAttribute("mgmtserver_forcereregister", "0"),
      new XAttribute("mgmtserver_enablelocationpopup", locations.Count > 0 && locationId is null ? "1" : "0"));
    return Results.Content(response.ToString(SaveOptions.DisableFormatting), "application/xml; charset=utf-8");
  }

  private static IResult Printers(CloudState cloud, int? limit, Func<JsonObject, bool> filter)
  {
    List<JsonObject> printers = cloud.Printers.Where(filter).ToList();
    int take = limit ?? printers.Count;
    return Results.Json(new
    {
      Values = printers.Take(take).Select(printer => printer.DeepClone()),
      TotalCount = printers.Count,
      ExceededLimit = printers.Count > take,
    });
  }

  private static JsonObject? FindPrinter(CloudState cloud, Guid deviceId)
    => cloud.Printers.FirstOrDefault(printer => Guid.TryParse((string?)printer["Id"], out Guid id) && id == deviceId);

  /// <summary>
  /// The client sends each multipart field with a file name, so a field may arrive as a file.
  /// </summary>
  private static async Task<string> PartAsync(IFormCollection form, string name)
  {
    if (form.Files[name] is IFormFile file)
    {
      using StreamReader reader = new(file.OpenReadStream());
      return await reader.ReadToEndAsync();
    }
    return form[name].ToString();
  }

  private static string? Text(JsonElement element, string property)
    => element.ValueKind == JsonValueKind.Object && element.TryGetProperty(property, out JsonElement value) ? value.ToString() : null;

  private static bool IsNewer(string offered, string? current)
    => Version.TryParse(offered, out Version? offeredVersion) && Version.TryParse(current, out Version? currentVersion)
      ? offeredVersion > currentVersion
      : !string.Equals(offered, current, StringComparison.OrdinalIgnoreCase);
}
