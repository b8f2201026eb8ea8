using FenriVo.Ipp.Codec.Attributes;
using System.Collections.Generic;
using System.Text;

namespace FenriVo.Ipp.Codec;

/**
 * IPP request as a client sends it to a printer.
 */
public sealed class IppRequest : IppMessage
{
    /**
     * Constructor of an IPP request message.
     *
     * @param operationId    IPP Operation ID
     * @param requestId      IPP Request ID
     * @param attributeGroups Attribute Groups used for this request
     * @param document       Document which will be processed (can be null if no document is assigned to the IPP request)
     * @see OperationId
     * @see RequestId
     * @see IReadOnlyAttributeGroup
     * @see Document
     */
    public IppRequest(OperationId operationId,
                      RequestId requestId,
                      IEnumerable<IReadOnlyAttributeGroup> attributeGroups = null,
                      Document document = null) : this(VersionNumber.Default, operationId, requestId, attributeGroups, document)
    {
    }

    /**
     * Constructor of an IPP request message.
     *
     * @param versionNumber  IPP Version number
     * @param operationId    IPP Operation ID
     * @param requestId      IPP Request ID
     * @param attributeGroups Attribute Groups used for this request
     * @param document       Document which will be processed (can be null if no document is assigned to the IPP request)
     * @see VersionNumber
     * @see OperationId
     * @see RequestId
     * @see IReadOnlyAttributeGroup
     * @see Document
     */
    public IppRequest(VersionNumber versionNumber,
                      OperationId operationId,
                      RequestId requestId,
                      IEnumerable<IReadOnlyAttributeGroup> attributeGroups = null,
                      Document document = null) : base(versionNumber, requestId, attributeGroups, document) => OperationId = operationId;

    /**
     * IPP Operation Id
     */
    public OperationId OperationId { get; }
    /// <summary>
    /// Puts the operation id first, then the base output of version, request id, groups and
    /// document. That keeps the shared part in one place.
    /// </summary>
    public override string ToString()
    {
        var stringBuilder = new StringBuilder();
        // AppendLine ends the line here, so the base output starts on a line of its own.
        stringBuilder.AppendLine($"Operation ID: {OperationId}");
        // The base output ends without a newline, so neither does this string.
        stringBuilder.Append(base.ToString());
        return stringBuilder.ToString();
    }
}
