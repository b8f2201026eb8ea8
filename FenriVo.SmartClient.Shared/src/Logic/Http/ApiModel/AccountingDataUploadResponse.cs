/*
 * Deserialized reply that carries only an "Id" Guid. The private constructor leaves creating it to
 * Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class AccountingDataUploadResponse
{
	[JsonProperty("Id")]
	public Guid Id { get; set; }


	[JsonConstructor]
	private AccountingDataUploadResponse()
	{}
}
