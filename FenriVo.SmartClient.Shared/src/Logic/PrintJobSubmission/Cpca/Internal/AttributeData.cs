using System.Text;
using FenriVo.Utility.Linq;
using FenriVo.Utility.System;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Represents the data part of a CPCA job attribute.
/// </summary>
#nullable disable
internal sealed class AttributeData
{
    /// <summary>
    /// Creates a new instance of the <see cref="AttributeData"/> class with the specified raw bytes.
    /// </summary>
    /// <param name="data">The raw bytes of the attribute data.</param>
    public AttributeData(byte[] data)
    {
        Value = data;
    }

    /// <summary>
    /// Gets the byte representation of the attribute data.
    /// </summary>
    public byte[] Value { get; }

    /// <summary>
    /// Creates attribute data holding a string with code set, length and UTF-8 encoded content.
    /// </summary>
    /// <param name="input">The string to encode.</param>
    /// <param name="truncation">The optional maximum number of bytes of the encoded string.</param>
    /// <returns>The attribute data representing the string.</returns>
    public static AttributeData CreateString8CodeSet(string input, int? truncation = null)
    {
        input.ThrowIfNull(nameof(input));

        // Every string attribute starts with this two-byte code set, written big-endian by
        // ConvertToTwoBytes.
        var codeSet = CpcaByteHelper.ConvertToTwoBytes(1010);

        if (truncation is null && Encoding.UTF8.GetByteCount(input) > byte.MaxValue)
        {
            truncation = byte.MaxValue;
        }

        if (truncation is null)
        {
            var encoded = Encoding.UTF8.GetBytes(input);
            // The length is a single byte, so encodings longer than 255 bytes are truncated
            // above to fit it.
            var length = CpcaByteHelper.ConvertToOneByte((byte)encoded.Length);
            return new AttributeData(new[]
            {
                codeSet,
                length,
                encoded
            }.ToFlatArray());
        }

        // The encoder writes only complete characters, so truncation never splits a multi-byte
        // UTF-8 sequence. For example, with a limit of 4, "aé€" keeps "aé" as 3 bytes.
        var encoder = Encoding.UTF8.GetEncoder();
        var buffer = new byte[truncation.Value];
        var chars = input.ToCharArray();
        encoder.Convert(chars, 0, chars.Length, buffer, 0, buffer.Length, false, out _, out var bytesUsed, out _);

        var truncated = buffer.Take(bytesUsed).ToArray();
        var truncatedLength = CpcaByteHelper.ConvertToOneByte((byte)truncated.Length);
        return new AttributeData(new[]
        {
            codeSet,
            truncatedLength,
            truncated
        }.ToFlatArray());
    }
}
