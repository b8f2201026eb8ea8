/*
 * Builds the CPCA packet that opens a job, operation 107. Its parameter is an attribute list:
 * execution mode, an optional box attribute, owner, the job name twice and an immediate processing
 * start mode, prefixed by the attribute count. Whether a box number was given decides both the
 * execution mode and whether the box attribute is present.
 */
using FenriVo.Utility.Linq;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

#pragma warning disable CA1018 // Mark attributes with AttributeUsageAttribute
internal sealed class JobStart2 : Packet
#pragma warning restore CA1018 // Mark attributes with AttributeUsageAttribute
{
    private readonly string jobOwner;

    private readonly string jobName;

    private readonly uint? boxNumber;

    private readonly AttributeWithSize jobExecutionModeAttributeNormal =
        new(new AttributeId(240), new AttributeData([0x01]));

    private readonly AttributeWithSize jobExecutionModeAttributeStore =
        new(new AttributeId(240), new AttributeData([0x03]));

    private readonly AttributeWithSize jobProcessingStartModeAttributeImmediate =
        new(new AttributeId(13), new AttributeData([0x04]));

    private readonly AttributeWithSize jobProcessingStartModeAttributeWaitForPassword =
        new(new AttributeId(13), new AttributeData([0x06]));

    public JobStart2(
        string jobOwner, //owner of the job 32 characters max
        string jobName,
        // box or cartridge number, if not provided job results in pull print
        ushort? boxNumber)
    {
        jobOwner.ThrowIfNull(nameof(jobOwner));
        jobName.ThrowIfNull(nameof(jobName));

        this.jobOwner = jobOwner;
        this.jobName = jobName;
        // Widened to uint for storage; GetBoxAttribute narrows it back to ushort, which loses
        // nothing because it came from a ushort.
        this.boxNumber = boxNumber.HasValue ? (uint)boxNumber.Value : null;
    }

    protected override OperationCode OperationCode => new(107);

    protected override byte[] Parameter
    {
        get
        {
            // Rebuilt on every read, and Packet reads it twice per GetBytes, once for the length
            // and once for the body.
            List<byte[]?> attributes =
            [
                !boxNumber.HasValue
                    ? jobExecutionModeAttributeNormal.Value
                    : jobExecutionModeAttributeStore.Value, // if box number is provided job execution mode must be store, otherwise normal
                !boxNumber.HasValue ? null : GetBoxAttribute()?.Value,
                GetJobOwnerAttribute().Value,
                GetJobNameAttribute().Value,
                GetJobNameDetailAttribute().Value,
                jobProcessingStartModeAttributeImmediate.Value
            ];

            // Drops the null placeholder left when no box number is given, so the count matches
            // the attributes actually sent.
            var nonNullAttributes = attributes.NonNull().ToArray();

            // Count first as two bytes, then the attributes back to back: 5 attributes without a
            // box number, 6 with one.
            return new[] { ((ushort)nonNullAttributes.Length).ConvertToTwoBytes() }
                .Concat(nonNullAttributes)
                .ToArray()
                .ToFlatArray();
        }
    }

    private AttributeWithSize GetJobOwnerAttribute() =>
        new(new AttributeId(6), AttributeData.CreateString8CodeSet(jobOwner, truncation: 32));

    private AttributeWithSize GetJobNameAttribute() =>
        new(new AttributeId(4), AttributeData.CreateString8CodeSet(jobName, truncation: 32));

    /// <summary>
    /// Carries the full job name, while GetJobNameAttribute cuts it to 32 characters.
    /// </summary>
    private AttributeWithSize GetJobNameDetailAttribute() =>
        new(new AttributeId(279), AttributeData.CreateString8CodeSet(jobName));

    private AttributeWithSize? GetBoxAttribute()
    {
        var boxAttributeId = new AttributeId(304);
        // Thirteen bytes, 1 + 2 + 4 + 2 + 4; only the fourth field varies, holding the box number.
        var boxAttributeData = new byte[][]
            {
                CpcaByteHelper.ConvertToOneByte(3), // Number of attributes in input attribute list field
                CpcaByteHelper.ConvertToTwoBytes(1), // Medium address
                CpcaByteHelper.ConvertToFourBytes(0u), // Source 1
                ((ushort)boxNumber!).ConvertToTwoBytes(), // Source 2
                CpcaByteHelper.ConvertToFourBytes(0u) // Source 3
            }
            .ToFlatArray();

        return new AttributeWithSize(boxAttributeId, new AttributeData(boxAttributeData));
    }
}
