/*
 * Pairs a blob container URL with a shared access signature. Required.Always on both makes
 * deserialization fail when either one is absent or null.
 */
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class DiagnosticsUploadInformationResponse
{
	[JsonProperty("BlobContainerUrl", Required = Required.Always)]
	public string BlobContainerUrl { get; private set; }

	[JsonProperty("SharedAccessSignature", Required = Required.Always)]
	public string SharedAccessSignature { get; private set; }


	[JsonConstructor]
	private
	DiagnosticsUploadInformationResponse()
	{}
}
