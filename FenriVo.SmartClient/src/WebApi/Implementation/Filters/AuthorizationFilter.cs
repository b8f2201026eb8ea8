/*
 * Checks that each web API request comes from the registered peer's own user and carries a
 * one-time RSA signature. The query parameters guid, login and nonce are joined and signed. The
 * signature is checked against the embedded public key either as a raw SHA-1 hash recovered by
 * PKCS#1 decoding or as a SHA1withRSA signature. Any failure sets a 401 with an XML Error body,
 * which stops the request. On success the nonce is stored in a static bounded queue, so a replay
 * is refused.
 */
namespace FenriVo.SmartClient.WebApi.Implementation.Filters
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Filters;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Digests;
    using Org.BouncyCastle.Crypto.Encodings;
    using Org.BouncyCastle.Crypto.Engines;
    using Org.BouncyCastle.Security;
    using FenriVo.SmartClient.Data.Remote.Model;
    using FenriVo.SmartClient.Logic.Abstraction;
    using FenriVo.Utility.Contracts;
    using FenriVo.Utility.Xml;

    /// <summary>
    /// Provides implementation of authorization for every request made to the service.
    /// </summary>
    internal sealed class AuthorizationFilter : Attribute, IAsyncAuthorizationFilter
    {
        /// <summary>
        /// At most this many nonces are remembered; each new one beyond the limit evicts the
        /// oldest.
        /// </summary>
        private const int UsedNumbersMaximumCount = 1000;

        /// <summary>
        /// Base64 of a DER-encoded public key, parsed once by PublicKeyFactory into PublicKey. It
        /// must match the private key that callers sign with.
        /// </summary>
        private const string PublicKeyBase64 =
            "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDBQ02M/rQpnLWHX0LtCAYbNs5F" +
            "ZtlLPHJGjsXXliW3XnII2z3qCSlI+IlOtr5vIgVRZWRaMlu+E2iqJ2zrCMqdG5d6" +
            "NFt6pVjYrjtIWNJ/Km8XJYxoVOWbQoaLP6Xm31peZrW7EWuBdJ0yb+dp7Ch7uyXO" +
            "oOfqw2OBzEL2z1qAYQIDAQAB";

        private readonly IPeerManager peerManager;
        private readonly IPeerAuthorizationService peerAuthorizationService;

        /// <summary>
        /// Static, so all filter instances and requests share one replay history. Reads may skip
        /// the lock; writes go through TryRememberUsedNumber.
        /// </summary>
        private static readonly ConcurrentQueue<string> UsedNumbers = new ConcurrentQueue<string>();
        private static readonly object UsedNumbersLock = new object();
        private static readonly AsymmetricKeyParameter PublicKey =
            PublicKeyFactory.CreateKey(Convert.FromBase64String(PublicKeyBase64));

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationFilter"/> class.
        /// </summary>
        /// <param name="peerManager">A manager with information about peers.</param>
        /// <param name="peerAuthorizationService">A service used to authorize requests from peers.</param>
        public AuthorizationFilter(IPeerManager peerManager, IPeerAuthorizationService peerAuthorizationService)
        {
            Contract.Requires<ArgumentNullException>(peerManager != null);
            Contract.Requires<ArgumentNullException>(peerAuthorizationService != null);

            this.peerManager = peerManager;
            this.peerAuthorizationService = peerAuthorizationService;
        }

        /// <inheritdoc/>
        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            if (!this.peerManager.IsRegistered)
            {
                context.Result = CreateUnauthorizedResult("Not registered.");
                return;
            }

            var userId = await this.peerAuthorizationService.FindUserIdAsync(CancellationToken.None);

            var query = context.HttpContext.Request.Query;
            var guid = query["guid"].FirstOrDefault() ?? string.Empty;
            var login = query["login"].FirstOrDefault() ?? string.Empty;
            var nonce = query["nonce"].FirstOrDefault() ?? string.Empty;
            // The signed text is guid, login and nonce joined with no separator. For example, "A"
            // + "B" + "7" gives "AB7", and the caller must sign exactly this string.
            var textData = guid + login + nonce;

            var signature = query["signature"].FirstOrDefault();

            // Either parameter may identify the user; one matching Guid is enough even if the
            // other is missing or different.
            var isUserValid = false;
            if (Guid.TryParse(login, out var loginId) && loginId == userId)
            {
                isUserValid = true;
            }

            if (Guid.TryParse(guid, out var peerGuid) && peerGuid == userId)
            {
                isUserValid = true;
            }

            // Checking the nonce here rejects a known replay cheaply. The locked check at the end
            // still catches two simultaneous first uses.
            if (string.IsNullOrEmpty(textData) ||
                string.IsNullOrEmpty(signature) ||
                !isUserValid ||
                UsedNumbers.Contains(nonce))
            {
                context.Result = CreateUnauthorizedResult("Failed to validate request.");
                return;
            }

            var textBytes = Encoding.ASCII.GetBytes(textData);
            var signatureBytes = Convert.FromBase64String(signature);
            var hashedTextBytes = GenerateHash(textBytes);
            var decryptedSignatureBytes = Decrypt(signatureBytes);

            // SHA-1 produces 20 bytes, so a recovered block of that length is compared as a bare
            // hash. Other lengths, such as a 35-byte DigestInfo, fall back to VerifySignature over
            // the same text.
            if (hashedTextBytes.Length == decryptedSignatureBytes.Length)
            {
                if (!StructuralComparisons.StructuralEqualityComparer.Equals(hashedTextBytes, decryptedSignatureBytes))
                {
                    context.Result = CreateUnauthorizedResult("Invalid request 1.");
                    return;
                }
            }
            else if (!VerifySignature(textBytes, signatureBytes))
            {
                context.Result = CreateUnauthorizedResult("Invalid request 2.");
                return;
            }

            // Reached on both accepted paths; a nonce that another request stored in the meantime
            // is refused here.
            if (!TryRememberUsedNumber(nonce))
            {
                context.Result = CreateUnauthorizedResult("Failed to validate request.");
                return;
            }
        }

        private static bool TryRememberUsedNumber(string nonce)
        {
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

        private static IActionResult CreateUnauthorizedResult(string message)
        {
            return new ContentResult
            {
                StatusCode = 401,
                ContentType = "application/xml",
                Content = new Error { Message = message }.SerializeAsXml(),
            };
        }

        /// <summary>
        /// Called only under UsedNumbersLock. For example, with 1000 stored, adding one makes 1001
        /// and the loop dequeues the oldest, bringing the count back to 1000.
        /// </summary>
        private static void RememberUsedNumber(string nonce)
        {
            UsedNumbers.Enqueue(nonce);

            while (UsedNumbers.Count > UsedNumbersMaximumCount)
            {
                UsedNumbers.TryDequeue(out var _);
            }
        }

        private static byte[] GenerateHash(byte[] value)
        {
            var digest = new Sha1Digest();
            digest.BlockUpdate(value, 0, value.Length);
            var hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            return hash;
        }

        private static byte[] Decrypt(byte[] value)
        {
            var engine = new Pkcs1Encoding(new RsaEngine());
            engine.Init(false, PublicKey);
            return engine.ProcessBlock(value, 0, value.Length);
        }

        /// <summary>
        /// Standard verification: hashes the text with SHA-1, wraps it in DigestInfo and compares
        /// it with the block the signature decodes to.
        /// </summary>
        private static bool VerifySignature(byte[] uniqueBytes, byte[] signatureBytes)
        {
            var signer = SignerUtilities.GetSigner("SHA1withRSA");
            signer.Init(false, PublicKey);
            signer.BlockUpdate(uniqueBytes, 0, uniqueBytes.Length);
            return signer.VerifySignature(signatureBytes);
        }
    }
}
