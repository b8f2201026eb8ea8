/*
 * Exception carrying the HTTP response and its raw body text from a failed remote call. The public
 * constructors choose the message: the response reason phrase, the Message of a parsed Error, or
 * the reason phrase with an inner exception.
 */
using System;
using System.Net.Http;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

namespace FenriVo.SmartClient.Shared.Logic.Http;

public class RemoteServerException : Exception
{
    public HttpResponseMessage Response { get; }

    public string RawError { get; }

    public RemoteServerException(HttpResponseMessage response, string rawError)
        : this(response, rawError, response.ReasonPhrase!)
    {
    }

    public RemoteServerException(HttpResponseMessage response, string rawError, Error error)
        : this(response, rawError, error.Message)
    {
    }

    public RemoteServerException(HttpResponseMessage response, string rawError, Exception innerException)
        : base(response.ReasonPhrase, innerException)
    {
        Response = response;
        RawError = rawError;
    }

    private RemoteServerException(HttpResponseMessage response, string rawError, string message)
        : base(message)
    {
        Response = response;
        RawError = rawError;
    }
}
