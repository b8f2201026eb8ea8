// Stand-in for the cloud print service's sign-in and peer authorization: the login page, native
// client registration and the token endpoint (design in ../AUTHORIZATION.md).
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace CloudServer;

/// <summary>
/// Serves a login form whose post accepts any non-empty user name, gives that name a lasting user
/// id, and stores a ten-minute login code bound to the form's state. Registration first checks an
/// RSA SHA-256 PKCS#1 signature of the code against the posted public key. It then accepts either a
/// one-use login code or the configured registration code and answers with the encrypted
/// credentials CloudState builds. The token endpoint checks the client id, secret and expiry,
/// consumes one authorization code or refresh token, and issues a new access and refresh token
/// pair.
/// </summary>
internal sealed record RegistrationRequest(string? Username, string? Modulus, string? Exponent, string? FQDN, string? IP, string? OperatingSystem);

internal static class Authorization
{
  private const string LoginPath = "/publicapi/v1/nativeclientlogin";

  public static void MapAuthorization(this WebApplication app, CloudState cloud)
  {
    app.MapGet(LoginPath, (string? state) => LoginPage(state, null));

    // Sign-in stand-in: any user name is accepted. The answer page hands "code=...&state=..." to
    // the app through its script message handler and shows it.
    app.MapPost(LoginPath, async (HttpContext context) =>
    {
      IFormCollection form = await context.Request.ReadFormAsync();
      string? state = form["state"];
      string? userName = form["username"].ToString().Trim();
      if (string.IsNullOrEmpty(state) || string.IsNullOrEmpty(userName))
      {
        return LoginPage(state, "Enter a user name.");
      }

      Guid userId = cloud.Users.GetOrAdd(userName, _ => Guid.NewGuid());
      string code = CloudState.NewSecret();
      cloud.LoginCodes[code] = new LoginCode(userName, userId, state, DateTime.UtcNow.AddMinutes(10));
      CloudState.Note(context, $"user '{userName}' ({userId}) signed in, login code issued");

      string data = $"code={Uri.EscapeDataString(code)}&state={Uri.EscapeDataString(state)}";
      return Html("Signed in", $$"""
        <h1>Signed in as {{WebUtility.HtmlEncode(userName)}}</h1>
        <p>Authentication data for the app:</p>
        <pre id="authenticationData">{{WebUtility.HtmlEncode(data)}}</pre>
        <p id="result">Connecting this computer...</p>
        <script>
        var data = document.getElementById('authenticationData').textContent;
        if (window.webkit && window.webkit.messageHandlers && window.webkit.messageHandlers.smartClientMacAuthenticationData) {
          window.webkit.messageHandlers.smartClientMacAuthenticationData.postMessage(data);
        }
        </script>
        """);
    });

    app.MapPost("/publicapi/v1/nativeclientregistration", (HttpContext context, string? code, string? signature, string? canRegisterWithoutUser, RegistrationRequest body) =>
    {
      if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(signature) || string.IsNullOrEmpty(body.Modulus) || string.IsNullOrEmpty(body.Exponent))
      {
        return CloudState.Error(400, "code, signature, Modulus and Exponent are required.");
      }

      byte[] modulus = Convert.FromBase64String(body.Modulus);
      byte[] exponent = Convert.FromBase64String(body.Exponent);
      using RSA rsa = RSA.Create();
      rsa.ImportParameters(new RSAParameters { Modulus = modulus, Exponent = exponent });
      if (!rsa.VerifyData(Encoding.UTF8.GetBytes(code), Convert.FromBase64String(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
      {
        CloudState.Note(context, "signature of the code does not match the public key");
        return CloudState.Error(401, "Invalid signature.");
      }

      Guid? userId;
      string how;
      if (cloud.LoginCodes.TryRemove(code, out LoginCode? login) && login.Expires > DateTime.UtcNow)
      {
        userId = login.UserId;
        how = $"login of '{login.UserName}'";
      }
      else if (cloud.RegistrationCode is not null && code == cloud.RegistrationCode)
      {
        // Silent registration: the system user name names the user, unless none is given and the
        // client may register without one.
        if (!string.IsNullOrWhiteSpace(body.Username))
        {
          userId = cloud.Users.GetOrAdd(body.Username.Trim(), _ => Guid.NewGuid());
        }
        else if (canRegisterWithoutUser == "true")
        {
          userId = null;
        }
        else
        {
          return CloudState.Error(404, "User not found.");
        }
        how = $"silent registration of '{body.Username}'";
      }
      else
      {
        CloudState.Note(context, "unknown or expired code");
        return CloudState.Error(401, "Unknown or expired code.");
      }

      object response = cloud.CreateAuthorizationResponse(context.Request, modulus, exponent, userId);
      CloudState.Note(context, $"{how} from host '{body.FQDN}' ({body.IP}, {body.OperatingSystem}): credentials issued, user {userId?.ToString() ?? "none"}");
      return Results.Json(response);
    });

    app.MapPost("/publicapi/v1/token", async (HttpContext context) =>
    {
      IFormCollection form = await context.Request.ReadFormAsync();
      string grantType = form["grant_type"].ToString();
      if (!cloud.Clients.TryGetValue(form["client_id"].ToString(), out Client? client)
        || client.Secret != form["client_secret"] || client.Expires <= DateTime.UtcNow)
      {
        CloudState.Note(context, $"client '{form["client_id"]}' refused");
        return Results.Json(new { error = "invalid_client" }, statusCode: 401);
      }

      switch (grantType)
      {
        case "authorization_code":
          if (!cloud.AuthorizationCodes.TryRemove(form["code"].ToString(), out AuthorizationCode? code)
            || code.ClientId != client.Id || code.RedirectUri != form["redirect_uri"] || code.Expires <= DateTime.UtcNow)
          {
            CloudState.Note(context, "authorization code refused");
            return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
          }
          break;
        case "refresh_token":
          if (!cloud.RefreshTokens.TryRemove(form["refresh_token"].ToString(), out string? clientId) || clientId != client.Id)
          {
            CloudState.Note(context, "refresh token refused");
            return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
          }
          break;
        default:
          return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
      }

      string accessToken = CloudState.NewSecret(32);
      string refreshToken = CloudState.NewSecret(32);
      cloud.AccessTokens[accessToken] = new Session(client.Id, client.UserId, DateTime.UtcNow.AddSeconds(cloud.TokenLifetime));
      cloud.RefreshTokens[refreshToken] = client.Id;
      CloudState.Note(context, $"{grantType}: tokens issued to client {client.Id} (user {client.UserId?.ToString() ?? "none"})");
      return Results.Json(new
      {
        access_token = accessToken,
        refresh_token = refreshToken,
        token_type = "Bearer",
        scope = client.Scope,
        expires_in = cloud.TokenLifetime,
      });
    });
  }

  public static IResult Html(string title, string body)
    => Results.Content($$"""
      <!DOCTYPE html>
      <html lang="en">
      <head><meta charset="utf-8"><title>{{WebUtility.HtmlEncode(title)}}</title></head>
      <body>
      {{body}}
      <script>
      function SmartClientOnRegistrationSuccess() { document.body.insertAdjacentHTML('beforeend', '<p>This computer is connected.</p>'); }
      function SmartClientOnRegistrationError() { document.body.insertAdjacentHTML('beforeend', '<p>Connecting this computer failed.</p>'); }
      </script>
      </body>
      </html>
      """, "text/html; charset=utf-8");

  private static IResult LoginPage(string? state, string? message)
  {
    if (string.IsNullOrEmpty(state))
    {
      return Html("Sign in", "<h1>Sign in</h1><p>This page is opened by the app (the state parameter is missing).</p>");
    }

    return Html("Sign in", $"""
      <h1>Sign in</h1>
      <p>{WebUtility.HtmlEncode(message ?? "Any user name signs in.")}</p>
      <form method="post" action="{LoginPath}">
      <input type="hidden" name="state" value="{WebUtility.HtmlEncode(state)}">
      <label>User name <input name="username" autofocus></label>
      <button type="submit">Sign in</button>
      </form>
      """);
  }
}
