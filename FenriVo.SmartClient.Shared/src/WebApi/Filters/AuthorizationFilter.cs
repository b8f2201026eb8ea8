/*
 * Authorizes each web API request from a peer by checking an RSA signature carried in the query
 * string. The request must arrive after registration. It must name the peer's user in its guid or
 * login parameter. It must carry a signature over the ASCII text guid+login+nonce that matches the
 * embedded public key. The signature is accepted either as a bare SHA-1 hash recovered by PKCS#1
 * decoding or as a standard SHA1withRSA signature. The nonce of each accepted request is kept in a
 * process-wide bounded queue, so it can be used only once.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Security;
using FenriVo.SmartClient.Shared.Logic.Peer;
using FenriVo.SmartClient.Shared.Logic.Http.ApiModel;
using FenriVo.Utility.System;
using FenriVo.Utility.Xml;

namespace FenriVo.SmartClient.Shared.WebApi.Filters
{
	internal sealed class AuthorizationFilter : Attribute, IAsyncAuthorizationFilter
	{
		/// <summary>
		/// The number of nonces kept; once it is exceeded, the oldest ones are dropped first.
		/// </summary>
		private const int UsedNumbersMaximumCount = 1000;

		private const string PublicKeyBase64 = "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDBQ02M/rQpnLWHX0LtCAYbNs5FZtlLPHJGjsXXliW3XnII2z3qCSlI+IlOtr5vIgVRZWRaMlu+E2iqJ2zrCMqdG5d6NFt6pVjYrjtIWNJ/Km8XJYxoVOWbQoaLP6Xm31peZrW7EWuBdJ0yb+dp7Ch7uyXOoOfqw2OBzEL2z1qAYQIDAQAB";

		/// <summary>
		/// Shared by every filter instance in the process. Contains may run without the lock for a
		/// quick reject, but adding always goes through TryRememberUsedNumber under
		/// UsedNumbersLock.
		/// </summary>
		private static readonly ConcurrentQueue<string> UsedNumbers = new();

		private static readonly object UsedNumbersLock = new();

		private static readonly Org.BouncyCastle.Crypto.AsymmetricKeyParameter PublicKey = Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(Convert.FromBase64String(PublicKeyBase64));

		private readonly IPeerRegistrationService peerRegistrationService;
		private readonly IPeerAuthorizationService peerAuthorizationService;

		public AuthorizationFilter(IPeerRegistrationService peerRegistrationService, IPeerAuthorizationService peerAuthorizationService)
		{
			peerRegistrationService.ThrowIfNull(nameof(peerRegistrationService));
			peerAuthorizationService.ThrowIfNull(nameof(peerAuthorizationService));

			this.peerRegistrationService = peerRegistrationService;
			this.peerAuthorizationService = peerAuthorizationService;
		}

		/// <summary>
		/// Setting context.Result short-circuits the request with that response; leaving it null
		/// lets the request through.
		/// </summary>
		public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
		{
			if (!peerRegistrationService.RegistrationStatus.IsComplete())
			{
				context.Result = CreateUnauthorizedResult("Not registered.");
				return;
			}

			var peerUserId = await peerAuthorizationService.FindUserIdAsync(System.Threading.CancellationToken.None);

			var query = context.HttpContext.Request.Query;
			var guid = query["guid"].FirstOrDefault() ?? string.Empty;
			var login = query["login"].FirstOrDefault() ?? string.Empty;
			var nonce = query["nonce"].FirstOrDefault() ?? string.Empty; // unique number
			var unique = guid + login + nonce; // unique string
			var signature = query["signature"].FirstOrDefault();

			// The user matches if either login or guid parses to the peer's user id. For example,
			// a wrong login with a matching guid still passes.
			var valid = Guid.TryParse(login, out var loginGuid) && loginGuid == peerUserId;
			if (Guid.TryParse(guid, out var guidUserId) && guidUserId == peerUserId)
			{
				valid = true;
			}

			// An empty concatenation means all three parameters were missing. A nonce already seen
			// is refused here, before any cryptography runs.
			if (string.IsNullOrEmpty(unique) || string.IsNullOrEmpty(signature) || !valid || UsedNumbers.Contains(nonce))
			{
				context.Result = CreateUnauthorizedResult("Failed to validate request.");
				return;
			}

			// ASCII encoding turns non-ASCII characters into '?', so the signer must have hashed
			// the same bytes.
			var uniqueBytes = Encoding.ASCII.GetBytes(unique);
			byte[] signatureBytes, decryptedSignature;
			try
			{
				signatureBytes = Convert.FromBase64String(signature);
				decryptedSignature = Decrypt(signatureBytes);
			}
			catch (Exception e) when (e is FormatException or Org.BouncyCastle.Crypto.CryptoException)
			{
				context.Result = CreateUnauthorizedResult("Invalid request 1.");
				return;
			}

			var hash = GenerateHash(uniqueBytes);

			// A SHA-1 hash is 20 bytes, so a recovered block of 20 bytes is compared as a raw
			// hash. Any other length, such as a 35-byte DigestInfo-wrapped hash, goes to the
			// standard verification below.
			if (hash.Length == decryptedSignature.Length)
			{
				if (!StructuralComparisons.StructuralEqualityComparer.Equals(hash, decryptedSignature))
				{
					context.Result = CreateUnauthorizedResult("Invalid request 1.");
				}
				else if (!TryRememberUsedNumber(nonce))
				{
					context.Result = CreateUnauthorizedResult("Failed to validate request.");
				}
				return;
			}

			if (!VerifySignature(uniqueBytes, signatureBytes))
			{
				context.Result = CreateUnauthorizedResult("Invalid request 2.");
				return;
			}
			if (!TryRememberUsedNumber(nonce))
			{
				context.Result = CreateUnauthorizedResult("Failed to validate request.");
			}
		}

		private static IActionResult CreateUnauthorizedResult(string message)
		{
			return new ContentResult
			{
				StatusCode = 401, // Unauthorized
				ContentType = "application/xml",
				Content = new Error { Message = message }.SerializeAsXml(),
			};
		}

		private static bool TryRememberUsedNumber(string nonce)
		{
			// The lock makes the check and the enqueue one step, so two concurrent requests with
			// the same nonce cannot both pass.
			lock (UsedNumbersLock)
			{
				if (UsedNumbers.Contains(nonce))
				{
					return false;
				}

				RememberUsedNumber(nonce);
				return true;
			}
		}

		private static void RememberUsedNumber(string nonce)
		{
			UsedNumbers.Enqueue(nonce);
			while (UsedNumbers.Count > UsedNumbersMaximumCount)
			{
				UsedNumbers.TryDequeue(out _);
			}
		}

		private static byte[] GenerateHash(byte[] value)
		{
			var digest = new Sha1Digest();
			digest.BlockUpdate(value, 0, value.Length);
			var bytes = new byte[digest.GetDigestSize()];
			digest.DoFinal(bytes, 0);
			return bytes;
		}

		/// <summary>
		/// Public-key PKCS#1 decoding recovers the block the private key signed. It throws a
		/// CryptoException when the padding or length does not fit, which the caller turns into a
		/// 401.
		/// </summary>
		private static byte[] Decrypt(byte[] value)
		{
			var cipher = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.RsaEngine());
			cipher.Init(false, PublicKey);
			return cipher.ProcessBlock(value, 0, value.Length);
		}

		private static bool VerifySignature(byte[] uniqueBytes, byte[] signatureBytes)
		{
			var signer = Org.BouncyCastle.Security.SignerUtilities.GetSigner("SHA1withRSA");
			signer.Init(false, PublicKey);
			signer.BlockUpdate(uniqueBytes, 0, uniqueBytes.Length);
			return signer.VerifySignature(signatureBytes);
		}
	}
}
