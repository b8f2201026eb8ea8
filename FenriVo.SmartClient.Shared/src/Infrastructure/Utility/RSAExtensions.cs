/*
 * Wraps RSA encryption, decryption and XML key export or import so that ciphertext and keys travel
 * as Base64 strings.
 */
using System.Security.Cryptography;
using System.Text;

namespace FenriVo.SmartClient.Shared.Infrastructure.Utility;


/// <summary>
/// Provides extension methods for the <see cref="RSA"/> class.
/// </summary>
public static class RSAExtensions {
    public static byte[] DecryptFromBase64String(this RSA rsa, string rgbBase64, RSAEncryptionPadding padding) {
        return rsa.Decrypt(Convert.FromBase64String(rgbBase64), padding);
    }

    public static string EncryptToBase64String(this RSA rsa, byte[] data, RSAEncryptionPadding padding) {
        return Convert.ToBase64String(rsa.Encrypt(data, padding));
    }

    public static string ToBase64XmlString(this RSA rsa, bool includePrivateParameters) {
        // UnicodeEncoding is UTF-16 little-endian, so each XML character becomes two bytes before
        // Base64 encoding. FromBase64XmlString must decode with the same encoding.
        UnicodeEncoding encodingInstance = new UnicodeEncoding();
        return Convert.ToBase64String(encodingInstance.GetBytes(rsa.ToXmlString(includePrivateParameters)));
    }

    public static void FromBase64XmlString(this RSA rsa, string base64XmlString) {
        Encoding encodingInstance = new UnicodeEncoding();
        rsa.FromXmlString(encodingInstance.GetString(Convert.FromBase64String(base64XmlString)));
    }
}
