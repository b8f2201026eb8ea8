namespace FenriVo.SmartClient.Shared.Infrastructure.Utility;



/// <summary>
/// Provides helper methods for the <see cref="Convert"/> class.
/// </summary>
public static class ConvertEx {
    private const string Digits = "0123456789" + "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    /// <summary>
    /// Converts the value of an <see cref="ulong"/> to its equivalent string representation in a specified base.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="toBase">The base of the result.</param>
    public static string ToString(ulong value, uint toBase) {
        if (toBase < 2 || toBase > 36) {
            throw new ArgumentException("toBase is not between 2 and 36", "toBase");
        }

        // Digits are found least significant first and each is put in front of the text, so it
        // reads most significant first: 36 in base 10 gives "36". Zero gives "0".
        string result = string.Empty;
        do {
            int index = (int) ( value % toBase );
            result = Digits[index] + result;
            value /= toBase;
        }
        while (value > 0);

        return result;
    }
}
