/*
 * A single header name and value. Required.Always means both must appear in the JSON and be
 * non-null.
 */
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class EmergencyModeStatusUriHeaderResponse
{
	[JsonProperty(Required = Required.Always)]
	public required string Name { get; init; }

	[JsonProperty(Required = Required.Always)]
	public required string Value { get; init; }
}
