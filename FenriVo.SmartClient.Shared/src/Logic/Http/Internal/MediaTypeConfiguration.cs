/*
 * A mutable struct that holds the request and response formatters with the Accept header.
 * Assigning to a copy leaves the original unchanged.
 */
using System.Net.Http.Formatting;
using System.Net.Http.Headers;

namespace FenriVo.SmartClient.Shared.Logic.Http.Internal;

internal struct MediaTypeConfiguration
{
    public MediaTypeFormatter RequestFormatter;
    public MediaTypeFormatter ResponseFormatter;
    public MediaTypeHeaderValue AcceptHeader;
}
