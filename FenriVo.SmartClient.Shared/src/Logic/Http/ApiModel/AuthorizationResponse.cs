/*
 * Deserialized authorization reply holding an encrypted key and payload, a token URI, an
 * authorization code, a redirect URI and a user id.
 */
using System;
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class AuthorizationResponse
{
	[JsonProperty("Key")]
	public string? EncryptedAesKey { get; set; }

	[JsonProperty("Data")]
	public string? EncryptedData { get; set; }

	[JsonProperty("TokenUri")]
	public string? TokenUri { get; set; }

	[JsonProperty("Code")]
	public string? AuthorizationCode { get; set; }

	[JsonProperty("RedirectUri")]
	public string? RedirectUri { get; set; }

	[JsonProperty("UserId")]
	public Guid? UserId { get; set; }


	/// <summary>
	/// Valid only when all five strings are non-empty and UserId is not the empty Guid. A reply
	/// missing even one of them, such as the authorization code, fails the check.
	/// </summary>
	public bool IsValid
		=> (!string.IsNullOrEmpty(this.EncryptedAesKey))
			&& (!string.IsNullOrEmpty(this.EncryptedData))
			&& (!string.IsNullOrEmpty(this.TokenUri))
			&& (!string.IsNullOrEmpty(this.AuthorizationCode))
			&& (!string.IsNullOrEmpty(this.RedirectUri))
			&& (!this.UserId.Equals(Guid.Empty));


	[JsonConstructor]
	private
	AuthorizationResponse()
	{}
}
