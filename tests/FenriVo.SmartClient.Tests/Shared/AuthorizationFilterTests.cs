using System.Reflection;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.WebApi.Filters;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Xunit;

namespace FenriVo.SmartClient.Tests.Shared;

// The signed-query filter of /rest/1.0/services/*. Nothing here holds the private key of its fixed
// public key, so only refusals can run.
public sealed class AuthorizationFilterTests
{
  private static readonly Guid User = Guid.NewGuid();

  [Fact]
  public async Task WhileRegistering_EveryRequestIsRefused()
  {
    var context = Request($"?guid={User}&nonce={Guid.NewGuid()}&signature=AAAA");

    await Filter(RegistrationStatus.Registering).OnAuthorizationAsync(context);

    Assert.Equal((401, "Not registered."), Refusal(context));
  }

  [Fact]
  public async Task MissingSignature_IsRefused()
  {
    var context = Request($"?guid={User}&nonce={Guid.NewGuid()}");

    await Filter(RegistrationStatus.Registered).OnAuthorizationAsync(context);

    Assert.Equal((401, "Failed to validate request."), Refusal(context));
  }

  [Fact]
  public async Task RefusedRequest_DoesNotUseUpItsNonce()
  {
    // Only a request whose signature holds uses up its nonce, so refused requests cannot push
    // used ones out of the bounded list.
    var query = $"?guid={User}&nonce={Guid.NewGuid()}&signature=AAAA";
    await Filter(RegistrationStatus.Registered).OnAuthorizationAsync(Request(query));
    var again = Request(query);

    await Filter(RegistrationStatus.Registered).OnAuthorizationAsync(again);

    Assert.Equal((401, "Invalid request 1."), Refusal(again));
  }

  [Fact]
  public async Task BadSignature_IsRefusedWith401()
  {
    var context = Request($"?guid={User}&nonce={Guid.NewGuid()}&signature=AAAA");

    await Filter(RegistrationStatus.Registered).OnAuthorizationAsync(context);

    Assert.Equal(401, Refusal(context).Status);
  }

  private static AuthorizationFilter Filter(RegistrationStatus status) => new(
    Answering<IPeerRegistrationService>.With(_ => status),
    Answering<IPeerAuthorizationService>.With(_ => Task.FromResult<Guid?>(User)));

  private static AuthorizationFilterContext Request(string query)
  {
    // The nested initializer sets the query on the context's existing Request object; no server is
    // needed.
    var http = new DefaultHttpContext { Request = { QueryString = new QueryString(query) } };
    // Empty route data, action descriptor and filter list: the tests give the filter nothing but
    // the query.
    return new AuthorizationFilterContext(new ActionContext(http, new RouteData(), new ActionDescriptor()), []);
  }

  private static (int? Status, string Message) Refusal(AuthorizationFilterContext context)
  {
    // Fails the test if the filter let the request through (Result left null) or set another
    // result type.
    var result = Assert.IsType<ContentResult>(context.Result);
    // A missing message attribute yields null instead of throwing.
    var message = System.Xml.Linq.XElement.Parse(result.Content).Attribute("message")?.Value;
    return (result.StatusCode, message);
  }

  // Answers every member of T with one function (the filter reads one member of each service).
  public class Answering<T> : DispatchProxy
  {
    private Func<MethodInfo, object> answer;

    public static T With(Func<MethodInfo, object> answer)
    {
      var proxy = Create<T, Answering<T>>();
      ((Answering<T>)(object)proxy).answer = answer;
      return proxy;
    }

    /// <summary>
    /// Property getters arrive here too; args are ignored, so the answer depends on the method
    /// alone.
    /// </summary>
    protected override object Invoke(MethodInfo method, object[] args) => this.answer(method);
  }
}
