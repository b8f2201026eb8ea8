/*
 * One JSON object pairing a ServiceCode with a Cardinality, both held as unsigned integers.
 */
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public sealed class DocumentServiceDetail
{
	[JsonProperty("ServiceCode")]
	public uint ServiceCode { get; set; }

	[JsonProperty("Cardinality")]
	public uint Cardinality { get; set; }
}
