/*
 * Turns integers into big-endian byte arrays, most significant byte first, for code sets, lengths
 * and parameters; for example, ConvertToFourBytes(0x01020304) gives { 0x01, 0x02, 0x03, 0x04 }.
 */
namespace FenriVo.SmartClient.Logic.Implementation.Cpca
{
    internal static class CpcaByteHelper
    {
        internal static byte[] ConvertToOneByte(byte value) => new[] { value };

        internal static byte[] ConvertToTwoBytes(ushort value) => new[] { (byte)((value >> 8) & 0xFF), (byte)(value & 0xFF) };

        internal static byte[] ConvertToFourBytes(uint value) => new[] { (byte)((value >> 24) & 0xFF), (byte)((value >> 16) & 0xFF), (byte)((value >> 8) & 0xFF), (byte)(value & 0xFF) };
    }
}
