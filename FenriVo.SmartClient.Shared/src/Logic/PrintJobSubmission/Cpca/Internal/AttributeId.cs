namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Represents the ID of a CPCA job attribute.
/// </summary>
#nullable disable
internal sealed class AttributeId
{
    /// <summary>
    /// Creates a new instance of the <see cref="AttributeId"/> class with the specified ID.
    /// </summary>
    /// <param name="id">The attribute ID.</param>
    public AttributeId(ushort id)
    {
        // The id is written big-endian. For example, 0x1234 becomes 12 34.
        Value = CpcaByteHelper.ConvertToTwoBytes(id);
    }

    /// <summary>
    /// Gets the two byte representation of the attribute ID.
    /// </summary>
    public byte[] Value { get; }
}
