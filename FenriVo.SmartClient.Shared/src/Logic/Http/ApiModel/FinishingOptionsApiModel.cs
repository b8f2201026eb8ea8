/*
 * Print finishing settings as JSON. Required.DisallowNull lets the JSON leave out any property but
 * rejects an explicit null. The C# required modifier forces every property to be given when the
 * object is built in code, even when the value given is null.
 */
using Newtonsoft.Json;
using FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Finishings;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class FinishingOptionsApiModel
{
	[JsonProperty(Required = Required.DisallowNull)]
	public required uint? CopyCount { get; init; }

	[JsonProperty(Required = Required.DisallowNull)]
	public required StapleFinishingCode? Staple { get; init; }

	[JsonProperty(Required = Required.DisallowNull)]
	public required EcoStapleFinishingOption? EcoStaple { get; init; }

	[JsonProperty(Required = Required.DisallowNull)]
	public required DuplexFinishingCode? Duplex { get; init; }

	[JsonProperty(Required = Required.DisallowNull)]
	public required HolePunchFinishingCode? HolePunch { get; init; }

	[JsonProperty(Required = Required.DisallowNull)]
	public required ColorFinishingCode? Color { get; init; }

	[JsonProperty(Required = Required.DisallowNull)]
	public required MediaSourceOption? MediaSource { get; init; }
}
