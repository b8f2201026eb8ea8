/*
 * An IPP message that adds a status code to the version, request id, attribute groups and optional
 * document held by IppMessage; ToString puts a status line before the base text.
 */
using System.Collections.Generic;
using System.Text;
using FenriVo.Ipp.Codec.Attributes;

namespace FenriVo.Ipp.Codec;

public sealed class IppResponse : IppMessage
{
    public StatusCode StatusCode { get; }

    /// <summary>
    /// Without an explicit version, the response uses VersionNumber.Default, which is 1.1.
    /// </summary>
    public IppResponse(StatusCode statusCode, RequestId requestId, IEnumerable<IReadOnlyAttributeGroup>? attributeGroups = null, Document? document = null)
        : this(VersionNumber.Default, statusCode, requestId, attributeGroups, document)
    {
    }

    public IppResponse(VersionNumber versionNumber, StatusCode statusCode, RequestId requestId, IEnumerable<IReadOnlyAttributeGroup>? attributeGroups = null, Document? document = null)
        : base(versionNumber, requestId, attributeGroups, document)
    {
        StatusCode = statusCode;
    }

    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"Status Code: {StatusCode}");
        stringBuilder.Append(base.ToString());
        return stringBuilder.ToString();
    }
}
