/*
 * Holds a JSON authorization reply that Json.NET fills through the private constructor, and checks
 * that every required field arrived.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace FenriVo.SmartClient.Data.Remote.Model
{
	[PublicAPI]
	public sealed class AuthorizationResponse
	{
		[JsonConstructor]
		private AuthorizationResponse()
		{
		}
		
		[JsonProperty("Key")]
		public string EncryptedAesKey { get; set; }
		
		[JsonProperty("Data")]
		public string EncryptedData { get; set; }
		
		[JsonProperty("TokenUri")]
		public string TokenUri { get; set; }
		
		[JsonProperty("Code")]
		public string AuthorizationCode { get; set; }
		
		[JsonProperty("RedirectUri")]
		public string RedirectUri { get; set; }
		
		[JsonProperty("UserId")]
		public System.Guid? UserId { get; set; }
		
		/// <summary>
		/// Each string must be non-empty; a null UserId still passes, because only an explicit
		/// empty Guid fails the comparison.
		/// </summary>
		public bool IsValid => !string.IsNullOrEmpty(this.EncryptedAesKey)
							&& !string.IsNullOrEmpty(this.EncryptedData)
							&& !string.IsNullOrEmpty(this.TokenUri)
							&& !string.IsNullOrEmpty(this.AuthorizationCode)
							&& !string.IsNullOrEmpty(this.RedirectUri)
							&& !this.UserId.Equals(System.Guid.Empty);
	}
}
