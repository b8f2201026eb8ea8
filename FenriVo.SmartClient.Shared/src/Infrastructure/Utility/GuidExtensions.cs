namespace FenriVo.SmartClient.Shared.Infrastructure.Utility;



/// <summary>
/// Algorithms to work with <see cref="Guid"/>.
/// </summary>
public static class GuidExtensions {
    /// <summary>
    /// Converts the GUID into a shortened string representation.
    /// </summary>
    /// <param name="guid">The UUID/GUID to create the string representation for.</param>
    public static string ToShortName(this Guid guid) {
        byte[] bytes = guid.ToByteArray();
        uint value1 = BitConverter.ToUInt32(bytes, 0);
        ushort value2 = BitConverter.ToUInt16(bytes, 4);
        ushort value3 = BitConverter.ToUInt16(bytes, 6);
        ulong value4 = BitConverter.ToUInt64(bytes, 8);

        // value2 is shifted in 32-bit int arithmetic, so it ends up in the low 32 bits together
        // with value3, which it overlaps when ORed.
        ulong firstNumber = ( (ulong) value1 << 32 ) | (uint) ( value2 << 16 ) | value3;
        return string.Format("({0}-{1})", ConvertEx.ToString(firstNumber, 36), ConvertEx.ToString(value4, 36));
    }
}
