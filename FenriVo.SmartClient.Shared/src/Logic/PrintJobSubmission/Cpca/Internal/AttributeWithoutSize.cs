using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Represents a CPCA job attribute without size information.
/// Contains an attribute ID and its associated data for job configuration.
///<para>
/// Wiki: 6-11 Non-Size Data Format (Shared Among All Tags)
/// </para>
/// </summary>
#nullable disable
internal sealed class AttributeWithoutSize
{
    /// <summary>
    /// This layout has no length field; the receiver must know each tag's data size.
    /// </summary>
    private readonly AttributeId id;
    private readonly AttributeData data;
    /// <summary>
    /// Creates a new instance of the <see cref="AttributeWithoutSize"/> class
    /// with a specified ID and data.
    /// </summary>
    /// <param name="id">The <see cref="AttributeId"/> for this attribute.</param>
    /// <param name="data">The <see cref="AttributeData"/> representing the attribute.</param>
    public AttributeWithoutSize(AttributeId id, AttributeData data)
    {
        this.id = id;
        this.data = data;
    }

    /// <summary>
    /// Gets the full byte representation of the attribute, including ID and data.
    /// </summary>
    public byte[] Value => new[]
    {
        id.Value,
        data.Value
    }.ToFlatArray();
}
