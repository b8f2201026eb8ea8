/*
 * Converts requests and responses between objects and JSON strings for the socket layer. A request
 * is written as an envelope whose Action comes from the parameter type's ActionAttribute. Reading
 * a request parses the Action first, then picks the matching type from the caller's candidates to
 * rebuild the parameters. All enums are written by name through one shared converter setting.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Serialization;

public static class RequestSerializer
{
    private static readonly JsonSerializerSettings SerializerSettings = new()
    {
        Converters =
            {
                new StringEnumConverter
                {
                    // Numeric enum values in JSON are rejected on read, so only names are
                    // accepted.
                    AllowIntegerValues = false
                }
            }
    };

    private static readonly JsonSerializer Serializer = JsonSerializer.Create(SerializerSettings);

    public static RequestString SerializeRequest<TRequestParameters, TResponse>(TRequestParameters parameters)
        where TRequestParameters : RequestParameters
        where TResponse : Response
    {
        parameters.ThrowIfNull(nameof(parameters));

        // TResponse is not written; the JSON holds only Action and Parameters.
        var serializedRequest = JsonConvert.SerializeObject(
            new Request<TRequestParameters, TResponse>(
                GetAction(typeof(TRequestParameters)),
                parameters), SerializerSettings);

        return new RequestString(serializedRequest);
    }

    public static Request? DeserializeRequest(RequestString contentString, params Type[] candidateTypes)
    {
        contentString.ThrowIfNull(nameof(contentString));

        var jRequest = JObject.Parse(contentString.Value);

        // Action must be a string naming an Action member, matched ignoring case; otherwise the
        // method returns null.
        if (jRequest["Action"] is JValue action
            && action.Value is string actionString
            && Enum.TryParse(typeof(Action), actionString, true, out var parsedAction)
            && parsedAction is Action unboxedAction)
        {
            // First throws when no candidate carries the parsed action, and GetAction throws for a
            // candidate without the attribute.
            var candidateType = candidateTypes.First(candidateType => GetAction(candidateType) == unboxedAction);

            // The response type argument is always the base Response, whatever the sender used. A
            // missing Parameters field passes null to the constructor.
            return (Request?)Activator.CreateInstance(
                typeof(Request<,>).MakeGenericType(candidateType, typeof(Response)),
                System.Reflection.BindingFlags.CreateInstance,
                null,
                [unboxedAction, jRequest["Parameters"]?.ToObject(candidateType, Serializer)],
                null);
        }

        return null;
    }

    public static ResponseString SerializeResponse(Response response)
    {
        response.ThrowIfNull(nameof(response));

        var serializedResponse = JsonConvert.SerializeObject(response, SerializerSettings);

        return new ResponseString(serializedResponse);
    }

    public static Response<T>? DeserializeResponse<T>(ResponseString contentString)
    {
        contentString.ThrowIfNull(nameof(contentString));

        return JsonConvert.DeserializeObject<Response<T>>(contentString.Value, SerializerSettings);
    }

    public static Response? DeserializeResponse(ResponseString contentString)
    {
        contentString.ThrowIfNull(nameof(contentString));

        return JsonConvert.DeserializeObject<Response>(contentString.Value, SerializerSettings);
    }

    private static Action GetAction(Type type)
    {
        var attribute = type.GetCustomAttribute<ActionAttribute>()
            ?? throw new ArgumentException($"The type {type.FullName} is not annotated with an action.");

        return attribute.Action;
    }
}
