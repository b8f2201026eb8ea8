using System.Text;

namespace FenriVo.SmartClient.Shared.Infrastructure.Utility;



/// <summary>
/// Provides helper methods for the <see cref="BitConverter"/> class.
/// </summary>
public static class BitConverterEx {

    /// <summary>
    /// Creates a hex-encoded string of the given byte array.
    /// </summary>
    /// <param name="value">The byte array to encode.</param>
    /// <returns>Returns a hex-encoded string of the given byte array.</returns>
    public static string ToString(byte[] value) {
        // Produces two lowercase hex digits per byte; an empty array gives an empty string.
        StringBuilder result = new StringBuilder(value.Length * 2);
        foreach (byte currentByte in value) {
            result.AppendFormat("{0:x2}", currentByte);
        }

        return result.ToString();
    }
}
