/*
 * Required.Default lets the JSON omit either property. The C# required modifier applies only to
 * code that builds the object directly.
 */
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class EmergencyModeStatusResponse
{
	[JsonProperty(Required = Required.Default)]
	public required uint RemainingTimeInMinutes { get; init; }

	[JsonProperty(Required = Required.Default)]
	public required EmergencyModeComponentStatusResponse Components { get; init; }
}
