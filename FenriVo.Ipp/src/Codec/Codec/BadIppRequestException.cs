/*
 * An exception carrying an IppResponse next to the usual message and optional inner exception;
 * each constructor stores the response it is given in Response.
 */
using System;

namespace FenriVo.Ipp.Codec.Codec;

public class BadIppRequestException : Exception
{
    public IppResponse Response { get; }

    public BadIppRequestException(IppResponse response)
    {
        Response = response;
    }

    public BadIppRequestException(string message, IppResponse response)
        : base(message)
    {
        Response = response;
    }

    public BadIppRequestException(string message, Exception innerException, IppResponse response)
        : base(message, innerException)
    {
        Response = response;
    }
}
