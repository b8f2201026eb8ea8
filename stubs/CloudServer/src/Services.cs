// Stand-in for the other servers the client reaches through the cloud service: blob storage
// (shared-access-signature URLs), the emergency-mode status URL, the resource catalog and its help
// pages, the location and sign-up pages, and the web-submission server (/momif, /default.php).
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace CloudServer;

/// <summary>
/// Blob HEAD and PUT requests pass only when the sig query names a stored signature whose grant
/// equals the path, or ends in a slash and prefixes it. PUT bodies are written under the data
/// folder's blobs directory. Emergency status needs the matching key header and reports the minutes
/// left counted from the start time. For web submission, an app id's first token request is left
/// pending, and each later request issues a new one-use token. Uploads drop an optional leading
/// braced file-id line, then verify the signature when an app id is given or otherwise compare the
/// optional size. They are saved so that /default.php can show their job ticket by braced file id.
/// </summary>
internal static class Services
{
  private static readonly string[] HelpLanguages = ["en", "de"];

  public static void MapServices(this WebApplication app, CloudState cloud)
  {
    app.MapMethods("/blob/{container}/{name}", ["HEAD", "PUT"], async (HttpContext context, string container, string name, string? sig) =>
    {
      string path = $"{container}/{name}";
      if (name.Contains("..") || sig is null || !cloud.Signatures.TryGetValue(sig, out string? granted)
        || !(granted == path || (granted.EndsWith('/') && path.StartsWith(granted, StringComparison.Ordinal))))
      {
        CloudState.Note(context, "signature does not grant this blob");
        return Results.StatusCode(403);
      }

      FileInfo file = cloud.BlobFile(path);
      if (HttpMethods.IsHead(context.Request.Method))
      {
        if (!file.Exists)
        {
          return Results.StatusCode(404);
        }
        context.Response.ContentLength = file.Length;
        return Results.StatusCode(200);
      }

      if (context.Request.Headers["x-ms-blob-type"] != "BlockBlob")
      {
        return Results.Text("x-ms-blob-type must be BlockBlob.", statusCode: 400);
      }
      file.Directory!.Create();
      await using (FileStream stream = file.Create())
      {
        await context.Request.Body.CopyToAsync(stream, context.RequestAborted);
      }
      CloudState.Note(context, $"blob stored at {file.FullName} ({new FileInfo(file.FullName).Length} bytes)");
      return Results.StatusCode(201);
    });

    app.MapGet("/emergency/status", (HttpContext context) =>
    {
      if (context.Request.Headers["X-Emergency-Key"] != cloud.EmergencyKey)
      {
        return CloudState.Error(401, "Wrong emergency status key.");
      }
      int minutes = cloud.EmergencyMinutesLeft;
      CloudState.Note(context, minutes > 0 ? $"emergency mode ({cloud.EmergencyMode}), {minutes} min left" : "no emergency");
      return Results.Json(new
      {
        RemainingTimeInMinutes = minutes,
        Components = new { PrintSubmission = new { RemainingTimeInMinutes = minutes, Mode = cloud.EmergencyMode } },
      });
    });

    app.MapGet("/publicapi/resourcescatalog/languages", () => Results.Json(new { SupportedHelpIetfLanguageTags = HelpLanguages }));

    app.MapGet("/publicapi/resourcescatalog/{language}", (HttpContext context, string language) =>
    {
      if (cloud.NoHelp || !HelpLanguages.Contains(language))
      {
        return CloudState.Error(404, "No help resources.");
      }
      string help = $"{CloudState.BaseUrl(context.Request)}/help/{language}";
      return Results.Json(new { HelpResources = new { SmartClientForMacHelp = $"{help}/mac", SmartClientForMacOfflineModeHelp = $"{help}/mac-offline" } });
    });

    app.MapGet("/help/{language}/{topic}", (string language, string topic)
      => Authorization.Html("Help", $"<h1>Help: {WebUtility.HtmlEncode(topic)} ({WebUtility.HtmlEncode(language)})</h1><p>Help page of the cloud stand-in.</p>"));

    app.MapGet("/signup", () => Authorization.Html("Sign up", "<h1>Sign up</h1><p>No sign-up is needed: any user name signs in on the login page.</p>"));

    // The location selection page: each button hands its location id to the app.
    app.MapGet("/SmartClientPublicPages/", () =>
    {
      IEnumerable<string> buttons = (cloud.Devices["Locations"]?.AsArray() ?? []).Select(location =>
        $"<p><button onclick=\"selectLocation('{WebUtility.HtmlEncode((string?)location?["Id"])}')\">{WebUtility.HtmlEncode((string?)location?["Name"])}</button></p>");
      return Authorization.Html("Locations", $$"""
        <h1>Select your location</h1>
        {{string.Join("\n", buttons)}}
        <script>
        function selectLocation(id) { window.webkit.messageHandlers.smartClientMacLocationSelection.postMessage(id); }
        </script>
        """);
    });

    MapWebSubmission(app, cloud);
  }

  /// <summary>
  /// Web submission: handshake, token per app id (the first request of an app id is pending), and
  /// uploads whose SHA1withRSA signature over md5(appid + token + md5(file)) is checked against the
  /// public key posted with the token request.
  /// </summary>
  private static void MapWebSubmission(WebApplication app, CloudState cloud)
  {
    app.MapGet("/momif/gettoken.php", (string? protocol)
      => protocol == "what" ? Text("protocol=handshake") : Text("result=unknownrequest", 400));

    app.MapPost("/momif/gettoken.php", async (HttpContext context) =>
    {
      IFormCollection form = await context.Request.ReadFormAsync();
      string appId = form["appid"].ToString();
      string publicKey = Encoding.ASCII.GetString(Convert.FromBase64String(form["pubkey"].ToString()));
      using (RSA rsa = RSA.Create())
      {
        rsa.ImportFromPem(publicKey);
      }
      if (appId.Length == 0)
      {
        return Text("result=missingappid", 400);
      }

      if (!cloud.WebSubmissionApps.TryGetValue(appId, out WebSubmissionApp? known))
      {
        cloud.WebSubmissionApps[appId] = new WebSubmissionApp(publicKey, false, null);
        CloudState.Note(context, $"web submission client {appId} registered, approval pending");
        return Text("client=pending");
      }

      // The stand-in's administrator approves a client as soon as it asks again.
      string token = CloudState.NewSecret(16);
      cloud.WebSubmissionApps[appId] = new WebSubmissionApp(publicKey, true, token);
      CloudState.Note(context, $"upload token issued to web submission client {appId}{(known.Approved ? string.Empty : " (approved now)")}");
      return Text("token=" + token);
    });

    app.MapPost("/momif/uploadfile.php", async (HttpContext context, string? file, string? name, string? pages, string? appid, string? sig, string? fileSize) =>
    {
      if (!Guid.TryParse(file, out Guid fileId))
      {
        return Text("result=missingfile", 400);
      }
      using MemoryStream body = new();
      await context.Request.Body.CopyToAsync(body, context.RequestAborted);
      byte[] content = body.ToArray();

      // An upload with the CPS header starts with the file id line.
      byte[] header = Encoding.ASCII.GetBytes($"{fileId:B}\r\n");
      if (content.Length >= header.Length && Encoding.ASCII.GetString(content, 0, header.Length).Equals(Encoding.ASCII.GetString(header), StringComparison.OrdinalIgnoreCase))
      {
        content = content[header.Length..];
      }

      if (appid is not null)
      {
        if (!cloud.WebSubmissionApps.TryGetValue(appid, out WebSubmissionApp? client))
        {
          return Text("result=unknownclient", 403);
        }
        string source = Md5Hex(Encoding.ASCII.GetBytes(appid + client.Token + Md5Hex(content)));
        using RSA rsa = RSA.Create();
        rsa.ImportFromPem(client.PublicKeyPem);
        bool valid = !cloud.RefuseSignatures && sig is not null && client.Token is not null
          && rsa.VerifyData(Encoding.ASCII.GetBytes(source), Convert.FromBase64String(sig), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
        if (!valid)
        {
          CloudState.Note(context, $"signature of '{name}' from {appid} refused");
          return Text("result=signaturefail");
        }
        // A token serves one upload.
        cloud.WebSubmissionApps[appid] = client with { Token = null };
      }
      else if (fileSize is not null && fileSize != content.Length.ToString())
      {
        return Text("result=sizefail", 400);
      }

      string path = Path.Combine(Directory.CreateDirectory(Path.Combine(cloud.DataFolder.FullName, "websubmission")).FullName, $"{fileId:N}.bin");
      await File.WriteAllBytesAsync(path, content);
      cloud.WebSubmissionUploads[fileId.ToString("B")] = new WebSubmissionUpload(name ?? string.Empty, pages ?? string.Empty, path, content.Length);
      CloudState.Note(context, $"web submission '{name}' ({pages} pages, {(appid is null ? "plain" : "signed")}) stored at {path} ({content.Length} bytes)");
      return Text("result=ok");
    });

    app.MapGet("/default.php", (HttpContext context, string? actiontype, string? appid, string? file) =>
    {
      if (actiontype == "registerclient")
      {
        if (appid is null || !cloud.WebSubmissionApps.TryGetValue(appid, out WebSubmissionApp? client))
        {
          return Authorization.Html("Unknown client", "<h1>Unknown client</h1>");
        }
        cloud.WebSubmissionApps[appid] = client with { Approved = true };
        CloudState.Note(context, $"web submission client {appid} approved");
        return Authorization.Html("Client approved", $"<h1>Client {WebUtility.HtmlEncode(appid)} approved</h1>");
      }

      if (file is not null && cloud.WebSubmissionUploads.TryGetValue(file, out WebSubmissionUpload? upload))
      {
        return Authorization.Html("Job ticket", $"""
          <h1>Job ticket</h1>
          <p>Document: {WebUtility.HtmlEncode(upload.Name)}</p>
          <p>Pages: {WebUtility.HtmlEncode(upload.Pages)}</p>
          <p>Size: {upload.Length} bytes</p>
          """);
      }
      return Authorization.Html("Not found", "<h1>Unknown job</h1>");
    });
  }

  private static IResult Text(string text, int status = 200) => Results.Text(text, "text/plain; charset=utf-8", Encoding.UTF8, status);

  private static string Md5Hex(byte[] data) => Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
}
