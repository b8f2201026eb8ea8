/*
 * Groups a status URL, the header to send with it and an interval in minutes. Required.Always
 * makes all three mandatory in the JSON.
 */
using System;
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class EmergencyModeStatusUriResponse
{
	[JsonProperty(Required = Required.Always)]
	public required Uri StatusUrl { get; init; }

	[JsonProperty(Required = Required.Always)]
	public required EmergencyModeStatusUriHeaderResponse AuthorizationHeader { get; init; }

	[JsonProperty(Required = Required.Always)]
	public required uint IntervalInMinutes { get; init; }
}
