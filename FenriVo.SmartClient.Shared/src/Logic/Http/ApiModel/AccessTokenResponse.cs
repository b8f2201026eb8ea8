/*
 * Model for an OAuth-style token reply filled in by Newtonsoft.Json. Every string property starts
 * as an empty string, so a token field missing from the JSON reads as empty rather than null.
 */
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class AccessTokenResponse
{
	[JsonProperty("access_token")]
	public string AccessToken { get; set; } = string.Empty;

	[JsonProperty("refresh_token")]
	public string RefreshToken { get; set; } = string.Empty;

	[JsonProperty("token_type")]
	public string TokenType { get; set; } = string.Empty;

	[JsonProperty("scope")]
	public string Scope { get; set; } = string.Empty;

	[JsonProperty("expires_in")]
	public int ExpiresIn { get; set; }


	[JsonConstructor]
	private
	AccessTokenResponse()
	{}
}
