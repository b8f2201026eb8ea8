using FenriVo.Ipp.Codec.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FenriVo.Ipp.Codec;

/**
 * A generic IPP message that forms our Communication protocol.
 */
public class IppMessage
{
    /**
 * Constructor of a body of IPP maintained attributes (without any associated document to process).
 * @param versionNumber IPP version number
 * @param requestId Unique id of the request
 * @param attributeGroups Associated IPP attributes - can be used by the request processor
 * @param document Document which will be printed (or simplified described - via <see cref="System.IO.FileInfo"/>)
 * @see VersionNumber
 * @see RequestId
 * @see Attributes.IReadOnlyAttributeGroup
 */
    protected IppMessage(VersionNumber versionNumber,
                         RequestId requestId,
                         IEnumerable<IReadOnlyAttributeGroup> attributeGroups,
                         Document document)
    {
        VersionNumber = versionNumber;
        RequestId = requestId;
        // The groups are copied into a new list, so later changes to the caller's sequence do not
        // show up here. A null sequence becomes an empty list rather than leaving the property
        // null.
        AttributeGroups = new(attributeGroups ?? Enumerable.Empty<IReadOnlyAttributeGroup>());
        Document = document;
    }

    /**
     * IPP Version Number.
     */
    public VersionNumber VersionNumber { get; }

    /**
     * Unique id of the request.
     */
    public RequestId RequestId { get; }

    /**
     * Associated IPP attribute group (can be zero).
     */
    public List<IReadOnlyAttributeGroup> AttributeGroups { get; }

    /**
     * Document (if one is associated - not every <see cref="IppMessage"/> has an associated document).
     */
    public Document Document { get; }

    /// <summary>
    /// Lists version and request id, one per line. Then come the groups, each appended as-is with
    /// no separator, so line breaks must come from the group's own ToString.
    /// </summary>
    public override string ToString()
    {
        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine($"Version Number: {VersionNumber}");
        stringBuilder.AppendLine($"Request ID: {RequestId}");
        foreach (var attributeGroup in AttributeGroups)
        {
            stringBuilder.Append(attributeGroup);
        }

        // A message without a document prints "Document: " followed by nothing, since a null value
        // interpolates as empty.
        stringBuilder.Append($"Document: {Document}");
        return stringBuilder.ToString();
    }
}
