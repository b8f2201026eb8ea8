using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Represents a CPCA job attribute that includes its size along with its ID and data.
/// This is used in job configurations where the size of the attribute needs to be specified.
/// <para>
/// Wiki: 6-10 Size Data Format (Shared Among All Tags)
/// </para>
/// </summary>
#nullable disable
internal sealed class AttributeWithSize
{
    private readonly AttributeId id;
    private readonly AttributeData data;

    /// <summary>
    /// Creates a new instance of the <see cref="AttributeWithSize"/> class
    /// with a specified ID and data.
    /// </summary>
    /// <param name="id">The <see cref="AttributeId"/> for this attribute.</param>
    /// <param name="data">The <see cref="AttributeData"/> representing the attribute.</param>
    public AttributeWithSize(AttributeId id, AttributeData data)
    {
        this.id = id;
        this.data = data;
    }

    /// <summary>
    /// Gets the full byte representation of the attribute, including its ID, size, and data.
    /// </summary>
    public byte[] Value => new[]
    {
        id.Value,
        CpcaByteHelper.ConvertToTwoBytes(DataSize),
        data.Value
    }.ToFlatArray();

    /// <summary>
    /// Gets the size of the data in bytes.
    /// </summary>
    private ushort DataSize => (ushort)data.Value.Length;
}
