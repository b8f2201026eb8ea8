/*
 * Finds the attribute groups of an IppRequest by group tag, passing the request to
 * ObjectExtensions.ThrowIfNull before searching.
 */
using System.Linq;
using FenriVo.Ipp.Codec.Attributes;
using FenriVo.Ipp.Logic;

namespace FenriVo.Ipp.Codec;

public static class IppRequestExtensions
{
    public static IReadOnlyAttributeGroup OperationAttributes(this IppRequest ippRequest)
    {
        ObjectExtensions.ThrowIfNull(ippRequest, "ippRequest");
        // Operation attributes are required here: if no group carries that tag,
        // IppSubmissionException is thrown, and with several matches the first one wins.
        return ippRequest.AttributeGroups.FirstOrDefault(delegate(IReadOnlyAttributeGroup group)
        {
            return group.Tag == AttributeGroupTag.OperationAttributes;
        }) ?? throw new IppSubmissionException("Operation attributes are null.");
    }

    public static IReadOnlyAttributeGroup? JobAttributes(this IppRequest ippRequest)
    {
        ObjectExtensions.ThrowIfNull(ippRequest, "ippRequest");
        // Job and printer groups are optional, so these return null when absent instead of
        // throwing.
        return ippRequest.AttributeGroups.FirstOrDefault((IReadOnlyAttributeGroup group) => group.Tag == AttributeGroupTag.JobAttributes);
    }

    public static IReadOnlyAttributeGroup? PrinterAttributes(this IppRequest ippRequest)
    {
        ObjectExtensions.ThrowIfNull(ippRequest, "ippRequest");
        return ippRequest.AttributeGroups.FirstOrDefault((IReadOnlyAttributeGroup group) => group.Tag == AttributeGroupTag.PrinterAttributes);
    }
}
