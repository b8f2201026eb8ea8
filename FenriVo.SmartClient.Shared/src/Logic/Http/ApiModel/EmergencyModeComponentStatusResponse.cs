/*
 * Wraps the print-submission status. Required.AllowNull demands that the property be present in
 * the JSON but accepts null as its value.
 */
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class EmergencyModeComponentStatusResponse
{
	[JsonProperty(Required = Required.AllowNull)]
	public required PrintSubmissionComponentEmergencyModeStatus PrintSubmission { get; init; }
}
