/*
 * Token reply that can be read as JSON or as XML, because each property carries matching
 * JsonProperty and XmlElement names.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;


namespace FenriVo.SmartClient.Shared.Logic.Http.ApiModel;

public class AutoUpdateTokenResponse
{
	[JsonProperty("TransactionToken")]
	[XmlElement("TransactionToken")]
	public string? TransactionToken { get; set; }

	[JsonProperty("ExpiresIn")]
	[XmlElement("ExpiresIn")]
	public int ExpiresIn { get; set; }


	[JsonConstructor]
	private
	AutoUpdateTokenResponse()
	{}
}
