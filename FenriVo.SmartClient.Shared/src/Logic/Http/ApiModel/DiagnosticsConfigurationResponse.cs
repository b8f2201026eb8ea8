/*
 * Deserialized reply in which IsLoggingEnabled must be present, because Required.Always makes a
 * missing value fail deserialization.
 */
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class DiagnosticsConfigurationResponse
{
	[JsonProperty("IsLoggingEnabled", Required = Required.Always)]
	public bool IsLoggingEnabled { get; private set; }

	[JsonConstructor]
	private
	DiagnosticsConfigurationResponse()
	{}
}
