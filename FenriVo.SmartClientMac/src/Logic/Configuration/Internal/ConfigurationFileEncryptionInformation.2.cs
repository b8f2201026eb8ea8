/*
 * Supplies the AES key and IV used for configuration file encryption, kept in the macOS keychain
 * as one 48-byte internet-password record found by its server attribute. TryGetOrCreate reads that
 * record first and generates new material only when the read returns null. Creation ends by
 * reading the record back, so callers receive what the keychain holds, or null. Keychain
 * exceptions are logged and rethrown, never swallowed.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using Foundation;
using NLog;
using Security;

namespace FenriVo.SmartClientMac.Logic.Configuration.Internal;

public class ConfigurationFileEncryptionInformation
{

	public static ConfigurationFileEncryptionInformation? TryGetOrCreate(ILogger logger)
	{
		return TryGet(logger) ?? TryCreate(logger);
	}

	private static ConfigurationFileEncryptionInformation? TryCreate(ILogger logger)
	{
		using Aes aesAlg = Aes.Create()!;

		// A 256-bit key is 32 bytes and a 128-bit block gives a 16-byte IV, 48 bytes in all. This
		// matches the 48-byte length check in TryGet and KeySizeInBits 384 (48 × 8).
		aesAlg.KeySize = 256;
		aesAlg.BlockSize = 128;
		aesAlg.GenerateKey();
		aesAlg.GenerateIV();

		// bundle IV and Key as the keychain only allows a single key to be stored
		byte[] bundledKeychainValue = new byte[(aesAlg.Key.Length) + (aesAlg.IV.Length)];
		aesAlg.Key.CopyTo(bundledKeychainValue, 0);
		aesAlg.IV.CopyTo(bundledKeychainValue, aesAlg.Key.Length);

		var keychainRecord = new SecRecord(SecKind.InternetPassword)
		{
			Accessible = SecAccessible.AlwaysThisDeviceOnly,
			KeySizeInBits = 384,
			KeyClass = SecKeyClass.Symmetric,
			CanDecrypt = true,
			CanEncrypt = true,
			// We use a custom unique server ID.
			Server = "com.nt-ware.SmartClient",
			ValueData = NSData.FromArray(bundledKeychainValue),
		};

		try
		{
			// The returned status is only logged. Whether creation worked is decided by the TryGet
			// call below finding a 48-byte record.
			var status = SecKeyChain.Add(keychainRecord);
			logger.Debug($"Writing SecKeyChain record resulted in status code: {status}");
		}
		catch (Exception exception)
		{
			logger.Error(exception, "Failed to read the SecKeyChain record: " + exception.Message);
			throw;
		}
		
		return TryGet(logger);
	}

	private static ConfigurationFileEncryptionInformation? TryGet(ILogger logger)
	{
		byte[] key = new byte[32];
		byte[] iv = new byte[16];

		SecRecord query = new SecRecord(SecKind.InternetPassword)
		{
			// We use a custom unique server ID.
			Server = "com.nt-ware.SmartClient",
		};

		SecRecord? record;

		try
		{
			record = SecKeyChain.QueryAsRecord(query, out var status);
			logger.Debug($"Reading SecKeyChain record resulted in status code: {status}");
		}
		catch (Exception exception)
		{
			logger.Error(exception, "Failed to read the SecKeyChain record: " + exception.Message);
			throw;
		}

		// A missing record or any other length yields null. The length check also keeps the
		// 48-byte Marshal.Copy within the native buffer. The first 32 bytes become the key and the
		// last 16 the IV, the same order TryCreate writes them.
		if (record is not null && record.ValueData.Length == 48)
		{
			NSData nsData = record.ValueData;
			byte[] bundle = new byte[48];
			Marshal.Copy(nsData.Bytes, bundle, 0, bundle.Length);

			Buffer.BlockCopy(bundle, 0, key, 0, key.Length);
			Buffer.BlockCopy(bundle, key.Length, iv, 0, iv.Length);

			return new ConfigurationFileEncryptionInformation()
			{
				Key = key,
				IV = iv
			};
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Both values are set only by the object initializer in TryGet.
	/// </summary>
	public ReadOnlyMemory<byte> IV { get; private set; }
	public ReadOnlyMemory<byte> Key { get; private set; }
}
