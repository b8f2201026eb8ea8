using System.Security.Cryptography;

namespace FenriVo.SmartClient.Shared.Infrastructure.Utility;


/// <summary>
/// Provides extension methods for the <see cref="RSAParameters"/> structure.
/// </summary>
public static class RSAParametersExtensions {
    /// <summary>
    /// Indicates whether the given <see cref="RSAParameters"/> instance is NULL or an "empty" object with no data.
    /// </summary>
    /// <param name="rsaParameters">The <see cref="RSAParameters"/> instance to check.</param>
    public static bool IsNull(this RSAParameters rsaParameters) {
        // Fields are checked for null only; an empty array still counts as data.
        return rsaParameters.D is null &&
            rsaParameters.DP is null &&
            rsaParameters.DQ is null &&
            rsaParameters.Exponent is null &&
            rsaParameters.InverseQ is null &&
            rsaParameters.Modulus is null &&
            rsaParameters.P is null &&
            rsaParameters.Q is null;
    }
}
