namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Provides utility methods for converting data into byte arrays.
/// These byte arrays are used in various CPCA commands and attributes as required.
/// </summary>
internal static class CpcaByteHelper
{
    /// <summary>
    /// Converts a single byte value into a byte array.
    /// </summary>
    /// <param name="value">The byte value to convert.</param>
    /// <returns>A byte array representing the input byte value.</returns>
    internal static byte[] ConvertToOneByte(this byte value)
    {
        // Wraps the byte so it can be joined with the other parts through ToFlatArray.
        return new[] { value };
    }

    /// <summary>
    /// Converts a 16-bit unsigned integer into a byte array of two bytes.
    /// </summary>
    /// <param name="value">The 16-bit unsigned integer to convert.</param>
    /// <returns>A byte array representing the input value in big-endian format.</returns>
    internal static byte[] ConvertToTwoBytes(this ushort value)
    {
        // The most significant byte comes first. For example, 1010 (0x03F2) becomes 03 F2.
        return new[] {
            (byte) (value >> 8 & 0xFF),
            (byte) (value >> 0 & 0xFF),
        };
    }

    /// <summary>
    /// Converts a 32-bit unsigned integer into a byte array of four bytes.
    /// </summary>
    /// <param name="value">The 32-bit unsigned integer to convert.</param>
    /// <returns>A byte array representing the input value in big-endian format.</returns>
    internal static byte[] ConvertToFourBytes(this uint value)
    {
        // The most significant byte comes first. For example, 0x01020304 becomes 01 02 03 04.
        return new[] {
            (byte) (value >> 24 & 0xFF),
            (byte) (value >> 16 & 0xFF),
            (byte) (value >> 8 & 0xFF),
            (byte) (value >> 0 & 0xFF),
        };
    }
}
